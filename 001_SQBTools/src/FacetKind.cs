using System;

/// <summary>
/// The facet (restriction) kinds of sys.xml_schema_facets; FacetEntry maps the catalog's two-letter
/// codes to them. DEFAULT is the fractionDigits facet (DF), ETOTAL_DIGITS totalDigits (DT).
/// </summary>
internal enum FacetKind
{
    ENONE,
    DEFAULT,
    ENUMERATION,
    ETOTAL_DIGITS,
    LENGTH,
    MINLENGTH,
    MAXLENGTH,
    PATTERN,
    WHITESPACE,
    MININCLUSIVE,
    MAXINCLUSIVE,
    MINEXCLUSIVE,
    MAXEXCLUSIVE
}
