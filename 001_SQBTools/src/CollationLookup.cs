/*
 * Resolves a numeric collation id to a collation name, maps that name to a culture id and
 * CompareOptions, and compares two strings under the result. Two name-keyed dictionaries are built
 * during type initialization. One holds culture-based collations, whose flag words become
 * CompareOptions; the other holds binary collations, which carry only a culture id. CompareStrings
 * caches the resolution for the last positive id in static fields shared by every caller, and
 * reuses it until a different positive id arrives. A culture-table name is compared through
 * CompareInfo with the stored options, a binary name through one of two comparer types chosen by
 * the name's suffix, and an unknown name through a fallback comparer. Whatever is left over,
 * including ids of zero or below, is compared ordinally.
 */
using System.Globalization;

/// <summary>
/// Has no instance state. The lookup tables and the comparison cache all live in static fields, so
/// every caller in the process shares them. The static field initializers below run in declaration
/// order the first time the type is touched. Any exception they raise surfaces as a
/// TypeInitializationException, which leaves the whole type unusable.
/// </summary>
internal sealed class CollationLookup
{
    /// <summary>
    /// Name-keyed table of culture-based collations, built once at type initialization and only
    /// read afterwards. Keys use the default string comparer, so lookups are exact and
    /// case-sensitive. Because of that, Georgian_Modern_sort_... and Georgian_Modern_Sort_... are
    /// separate keys even though they carry identical values. Each value is an immutable
    /// CollationInfo, so the same instance is handed to every caller that finds it.
    /// </summary>
    private static System.Collections.Generic.Dictionary<string, CollationLookup.CollationInfo> windowsCollations = CollationLookup.CreateWindowsCollations();
    /// <summary>
    /// Name-keyed table of binary collations, also built at type initialization. It must be
    /// initialized before ordinalCompareInfo, declared just after it, because that initializer
    /// reads this table through FindBinaryCollation. Field initializers run in textual order. If
    /// this declaration moved below ordinalCompareInfo, the table would still be null at that
    /// point, TryGetValue would throw, and the type would fail to initialize.
    /// </summary>
    private static System.Collections.Generic.Dictionary<string, CollationLookup.CollationInfo> binaryCollations = CollationLookup.CreateBinaryCollations();
    /// <summary>
    /// CompareInfo used only for the final ordinal comparison in CompareStrings. Its culture comes
    /// from the Latin1_General_BIN entry's LCID. The only call made on it passes
    /// CompareOptions.Ordinal, so that culture never changes a result. If the key were absent from
    /// the binary table, FindBinaryCollation would return null, reading Lcid would throw
    /// NullReferenceException, and type initialization would fail.
    /// </summary>
    private static System.Globalization.CompareInfo ordinalCompareInfo = System.Globalization.CompareInfo.GetCompareInfo(CollationLookup.FindBinaryCollation("Latin1_General_BIN").Lcid);
    /// <summary>
    /// Name resolved for currentCollationId. It is stored before either table is searched, so the
    /// binary lookup and the BIN suffix test both read the same string. It stays set whichever
    /// table matched, including when neither did and the fallback comparer is used.
    /// </summary>
    private static string currentCollationName;
    /// <summary>
    /// Id whose resolution is held in the fields below. It starts at 0, and CompareStrings only
    /// caches positive ids. So the first call with any positive id always differs from it and
    /// triggers a resolution. Only one id is cached at a time: calls alternating between two ids
    /// re-resolve on every switch, rebuilding CompareInfo or the comparers each time.
    /// </summary>
    private static int currentCollationId;
    /// <summary>
    /// Entry found for the cached name: from the culture table if it matched there, otherwise from
    /// the binary table. It is null when neither matched and the fallback comparer is in use. Its
    /// Options are read only on the CompareInfo path, so for binary entries the value stored here
    /// serves mainly to mark that a table matched.
    /// </summary>
    private static CollationLookup.CollationInfo currentCollation;
    /// <summary>
    /// CompareInfo for a culture-table hit, built from that entry's LCID. It is non-null only while
    /// the cached id resolved through the culture table. The non-culture branch of CompareStrings
    /// sets it to null, so the CompareInfo path is skipped for binary and unknown names.
    /// </summary>
    private static System.Globalization.CompareInfo currentCompareInfo;
    /// <summary>
    /// Comparer used when useAlternate is false. After a binary hit it is a BinCollationComparer or
    /// Bin2CollationComparer built with false as its second argument. After a miss in both tables
    /// it is the fallback comparer. After a culture-table hit it is null.
    /// </summary>
    private static System.Collections.Generic.IComparer<string> currentComparer;
    /// <summary>
    /// Comparer used when useAlternate is true. After a binary hit it is built with true as its
    /// second argument. After a miss in both tables it is the very same object as currentComparer.
    /// After a culture-table hit it is null.
    /// </summary>
    private static System.Collections.Generic.IComparer<string> currentAlternateComparer;
    /// <summary>
    /// Looks up a culture-based collation by its exact name and returns the shared CollationInfo,
    /// or null when the name is not a key. Matching is ordinal and case-sensitive, so a name
    /// differing only in letter case misses. A null name makes Dictionary.TryGetValue throw
    /// ArgumentNullException rather than return null. CompareStrings calls this first for every
    /// newly cached id.
    /// </summary>
    internal static CollationLookup.CollationInfo FindWindowsCollation(string collationName)
    {
        CollationLookup.CollationInfo info;
        // Returns the stored instance itself rather than a copy. CollationInfo has only readonly
        // fields set in its constructor, so sharing the instance cannot let one caller alter
        // another caller's view.
        return CollationLookup.windowsCollations.TryGetValue(collationName, out info) ? info : null;
    }

    /// <summary>
    /// Same lookup against the binary table: exact, case-sensitive, null on a miss,
    /// ArgumentNullException on a null name. Binary entries all carry option word 0, so callers use
    /// only Lcid from the result. The ordinalCompareInfo initializer calls this during type
    /// initialization, so it must not read any static field declared after binaryCollations.
    /// </summary>
    internal static CollationLookup.CollationInfo FindBinaryCollation(string collationName)
    {
        CollationLookup.CollationInfo info;
        // A culture-table name such as Latin1_General_CI_AS always misses here, because the two
        // tables share no keys. Every culture key carries a CI or CS segment, while every binary
        // key ends in BIN or BIN2.
        return CollationLookup.binaryCollations.TryGetValue(collationName, out info) ? info : null;
    }

    /// <summary>
    /// Compares left and right under the collation for collationId and returns the int from
    /// whichever comparison runs. It resolves the id only when the id differs from the cached one,
    /// then takes one of three paths. A culture-table name goes through CompareInfo with the stored
    /// options. A binary or unknown name goes through a comparer chosen by useAlternate. If neither
    /// path applies, the comparison is ordinal. useAlternate has no effect on the CompareInfo path,
    /// nor for unknown names, where both comparer slots hold one object.
    /// </summary>
    internal static int CompareStrings(string left, string right, int collationId, bool useAlternate)
    {
        // Ids of zero or below skip resolution and caching entirely and fall through to the
        // ordinal comparison at the end. The cache built for the last positive id is left
        // untouched, so a later call with that id reuses it.
        if (collationId > 0)
        {
            // Because && binds tighter than ||, this reads as "all three cached references are
            // null" or "the id changed". The id test alone triggers the first resolution, since
            // currentCollationId starts at 0. For an unchanged id, the all-null test re-runs
            // resolution only when the previous pass left nothing cached. After a culture-table
            // hit currentCollation is set, and after a binary hit it and both comparers are set,
            // so a repeated id reuses the cache. Example: ids 7, 7, 9, 7 resolve on the first,
            // third and fourth calls.
            if (CollationLookup.currentCollation == null && CollationLookup.currentComparer == null && CollationLookup.currentAlternateComparer == null || collationId != CollationLookup.currentCollationId)
            {
                // The name comes from CollationCatalog, and from here on only the name matters.
                // Two ids that map to the same name therefore resolve to the same kind of
                // comparison, but they are still cached separately and one at a time, so switching
                // between them rebuilds everything.
                string collationName = CollationCatalog.GetCollationName(collationId);
                // Written before the lookups, so the name stays cached for this id whatever the
                // tables return. The next call with the same id can then skip CollationCatalog
                // entirely.
                CollationLookup.currentCollationName = collationName;
                CollationLookup.currentCollationId = collationId;
                // The culture table is searched first. No key appears in both tables, so this
                // order only decides which lookup runs first. A hit here settles the collation,
                // and the binary table is not consulted for this id.
                CollationLookup.currentCollation = CollationLookup.FindWindowsCollation(collationName);
                // A culture-table hit means comparisons will go through CompareInfo. So the
                // comparer slots are emptied rather than built, and the CompareInfo is created
                // once for this id.
                if (CollationLookup.currentCollation != null)
                {
                    // Builds the culture comparer from the entry's LCID each time the cached id
                    // changes to a culture-table collation, instead of on every comparison. All
                    // sixteen Latin1_General_ variants share LCID 1033 and so get the same
                    // culture. They differ only in the Options passed to Compare later.
                    CollationLookup.currentCompareInfo = System.Globalization.CompareInfo.GetCompareInfo(CollationLookup.currentCollation.Lcid);
                    // Drops comparers left over from an earlier binary or fallback id. The
                    // CompareInfo test below already takes precedence whenever currentCollation
                    // and currentCompareInfo are both set. So these nulls keep stale comparer
                    // objects from being held, and leave both comparer slots consistent with a
                    // culture-table hit.
                    CollationLookup.currentComparer = null;
                    CollationLookup.currentAlternateComparer = null;
                }
                else
                {
                    // No culture match, so the binary table is tried with the cached name. A name
                    // absent from both tables leaves currentCollation null and takes the fallback
                    // branch. Examples are any SQL_ name not ending in BIN or BIN2, or
                    // Georgian_Modern_sort_BIN with a lowercase s.
                    CollationLookup.currentCollation = CollationLookup.FindBinaryCollation(CollationLookup.currentCollationName);
                    // Cleared for every non-culture outcome, binary hit or miss. Without this, a
                    // CompareInfo left from a previous culture-table id would pair with this
                    // binary entry's non-null currentCollation at the test below. Strings would
                    // then be compared culturally with option word 0 instead of through the binary
                    // comparers built here.
                    CollationLookup.currentCompareInfo = null;
                    // A binary hit builds its comparers from the entry's LCID. The entry's
                    // Options, always None for that table, are never read on this path.
                    if (CollationLookup.currentCollation != null)
                    {
                        // EndsWith("BIN") matches names like Latin1_General_BIN but not
                        // Latin1_General_BIN2. BIN2 names therefore take the Bin2CollationComparer
                        // branch. The overload used here is culture-sensitive, which gives the same
                        // result for these ASCII suffixes.
                        if (CollationLookup.currentCollationName.EndsWith("BIN"))
                        {
                            // Primary comparer for a name ending in BIN, constructed with the
                            // entry's LCID and false. Example: Latin1_General_BIN passes the
                            // suffix test and builds this with LCID 1033. Latin1_General_BIN2,
                            // also LCID 1033, ends in 2 and takes the Bin2CollationComparer branch
                            // instead.
                            CollationLookup.currentComparer = new BinCollationComparer(CollationLookup.currentCollation.Lcid, false);
                            // Alternate comparer for the same name, built with the same LCID but
                            // true as its second argument. CompareStrings picks between this and
                            // the primary one solely by its useAlternate parameter.
                            CollationLookup.currentAlternateComparer = new BinCollationComparer(CollationLookup.currentCollation.Lcid, true);
                        }
                        else
                        {
                            // Primary comparer for a binary name that does not end in BIN. In the
                            // binary table as built, that means the names ending in BIN2. It is
                            // constructed with the LCID and false.
                            CollationLookup.currentComparer = new Bin2CollationComparer(CollationLookup.currentCollation.Lcid, false);
                            // Alternate BIN2 comparer: same LCID, with true. Both objects are
                            // rebuilt whenever the cached id changes, even when the new id maps to
                            // the same name as the old one.
                            CollationLookup.currentAlternateComparer = new Bin2CollationComparer(CollationLookup.currentCollation.Lcid, true);
                        }
                    }
                    else
                    {
                        // Neither table knows the name, so FallbackCollationComparer.ForCollation
                        // receives the raw cached name. currentCollation stays null on this
                        // branch. That null is what keeps comparisons off the CompareInfo path
                        // below and sends them to the comparer slots.
                        FallbackCollationComparer comparer = FallbackCollationComparer.ForCollation(CollationLookup.currentCollationName);
                        // One object fills both slots, so for unknown names useAlternate selects
                        // the same comparer either way.
                        CollationLookup.currentAlternateComparer = comparer;
                        CollationLookup.currentComparer = comparer;
                    }
                }
            }
            // The CompareInfo path applies only after a culture-table hit. A binary hit sets
            // currentCollation but nulls currentCompareInfo, and a miss in both tables nulls both.
            // Testing both fields, not just one, is what separates the culture path from the
            // binary path.
            if (CollationLookup.currentCollation != null && CollationLookup.currentCompareInfo != null)
            {
                // Compares using the culture built from the LCID and the options derived in
                // CollationInfo's constructor. Example: Latin1_General_CI_AS stores 196609, which
                // the constructor turns into 25 (IgnoreCase, IgnoreKanaType, IgnoreWidth), so
                // "abc" against "ABC" returns 0. Under Latin1_General_CS_AS_KS_WS the stored word
                // 0 becomes CompareOptions.None, and the same pair returns a nonzero result.
                return CollationLookup.currentCompareInfo.Compare(left, right, CollationLookup.currentCollation.Options);
            }
            // Reached only for binary or unknown names, or for a culture path that was not set up.
            // The flag chooses one comparer slot. If that slot is null, control does not try the
            // other slot but drops to the ordinal comparison at the end.
            if (useAlternate)
            {
                if (CollationLookup.currentAlternateComparer != null)
                {
                    // Alternate comparer: the one built with true after a binary hit, or the
                    // shared fallback object after a miss.
                    return CollationLookup.currentAlternateComparer.Compare(left, right);
                }
            }
            else if (CollationLookup.currentComparer != null)
            {
                // Primary comparer: the one built with false after a binary hit, or the shared
                // fallback object after a miss.
                return CollationLookup.currentComparer.Compare(left, right);
            }
        }

        // Last resort, reached when collationId is zero or below, or when the comparer slot
        // selected above is null. Ordinal comparison orders by UTF-16 code unit values with no
        // culture rules and no options. For example, "a" (0x61) against "B" (0x42) gives a
        // positive result even though a culture-aware comparison would place "a" first.
        return CollationLookup.ordinalCompareInfo.Compare(left, right, System.Globalization.CompareOptions.Ordinal);
    }

    /// <summary>
    /// Builds the culture-based collation table. Each name prefix appears with sixteen suffixes,
    /// covering CI or CS, AI or AS, and the optional KS and WS parts, all with that prefix's LCID.
    /// The second argument is a flag word, not a CompareOptions value; the CollationInfo
    /// constructor converts it. Names are stored exactly as written, so lookups must match their
    /// case.
    /// </summary>
    private static System.Collections.Generic.Dictionary<string, CollationLookup.CollationInfo> CreateWindowsCollations()
    {
        // The flag words follow one pattern. CS_AS_KS_WS stores 0; CI adds 1, AI adds 2, leaving
        // out KS adds 65536, and leaving out WS adds 131072. Examples: CI_AS = 131072 + 65536 + 1
        // = 196609, and CS_AI_WS = 65536 + 2 = 65538. The capacity argument is only an initial
        // size, since the dictionary grows as entries are added. A duplicate key would throw
        // ArgumentException during type initialization.
        return new System.Collections.Generic.Dictionary<string, CollationLookup.CollationInfo>(832)
        {
            {
                "Georgian_Modern_sort_CI_AI",
                new CollationLookup.CollationInfo(66615, 196611)
            },
            {
                "Georgian_Modern_sort_CI_AI_WS",
                new CollationLookup.CollationInfo(66615, 65539)
            },
            {
                "Georgian_Modern_sort_CI_AI_KS",
                new CollationLookup.CollationInfo(66615, 131075)
            },
            {
                "Georgian_Modern_sort_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(66615, 3)
            },
            {
                "Georgian_Modern_sort_CI_AS",
                new CollationLookup.CollationInfo(66615, 196609)
            },
            {
                "Georgian_Modern_sort_CI_AS_WS",
                new CollationLookup.CollationInfo(66615, 65537)
            },
            {
                "Georgian_Modern_sort_CI_AS_KS",
                new CollationLookup.CollationInfo(66615, 131073)
            },
            {
                "Georgian_Modern_sort_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(66615, 1)
            },
            {
                "Georgian_Modern_sort_CS_AI",
                new CollationLookup.CollationInfo(66615, 196610)
            },
            {
                "Georgian_Modern_sort_CS_AI_WS",
                new CollationLookup.CollationInfo(66615, 65538)
            },
            {
                "Georgian_Modern_sort_CS_AI_KS",
                new CollationLookup.CollationInfo(66615, 131074)
            },
            {
                "Georgian_Modern_sort_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(66615, 2)
            },
            {
                "Georgian_Modern_sort_CS_AS",
                new CollationLookup.CollationInfo(66615, 196608)
            },
            {
                "Georgian_Modern_sort_CS_AS_WS",
                new CollationLookup.CollationInfo(66615, 65536)
            },
            {
                "Georgian_Modern_sort_CS_AS_KS",
                new CollationLookup.CollationInfo(66615, 131072)
            },
            {
                "Georgian_Modern_sort_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(66615, 0)
            },
            {
                "Albanian_CI_AI",
                new CollationLookup.CollationInfo(1052, 196611)
            },
            {
                "Albanian_CI_AI_WS",
                new CollationLookup.CollationInfo(1052, 65539)
            },
            {
                "Albanian_CI_AI_KS",
                new CollationLookup.CollationInfo(1052, 131075)
            },
            {
                "Albanian_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(1052, 3)
            },
            {
                "Albanian_CI_AS",
                new CollationLookup.CollationInfo(1052, 196609)
            },
            {
                "Albanian_CI_AS_WS",
                new CollationLookup.CollationInfo(1052, 65537)
            },
            {
                "Albanian_CI_AS_KS",
                new CollationLookup.CollationInfo(1052, 131073)
            },
            {
                "Albanian_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(1052, 1)
            },
            {
                "Albanian_CS_AI",
                new CollationLookup.CollationInfo(1052, 196610)
            },
            {
                "Albanian_CS_AI_WS",
                new CollationLookup.CollationInfo(1052, 65538)
            },
            {
                "Albanian_CS_AI_KS",
                new CollationLookup.CollationInfo(1052, 131074)
            },
            {
                "Albanian_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(1052, 2)
            },
            {
                "Albanian_CS_AS",
                new CollationLookup.CollationInfo(1052, 196608)
            },
            {
                "Albanian_CS_AS_WS",
                new CollationLookup.CollationInfo(1052, 65536)
            },
            {
                "Albanian_CS_AS_KS",
                new CollationLookup.CollationInfo(1052, 131072)
            },
            {
                "Albanian_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(1052, 0)
            },
            {
                "Arabic_CI_AI",
                new CollationLookup.CollationInfo(1025, 196611)
            },
            {
                "Arabic_CI_AI_WS",
                new CollationLookup.CollationInfo(1025, 65539)
            },
            {
                "Arabic_CI_AI_KS",
                new CollationLookup.CollationInfo(1025, 131075)
            },
            {
                "Arabic_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(1025, 3)
            },
            {
                "Arabic_CI_AS",
                new CollationLookup.CollationInfo(1025, 196609)
            },
            {
                "Arabic_CI_AS_WS",
                new CollationLookup.CollationInfo(1025, 65537)
            },
            {
                "Arabic_CI_AS_KS",
                new CollationLookup.CollationInfo(1025, 131073)
            },
            {
                "Arabic_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(1025, 1)
            },
            {
                "Arabic_CS_AI",
                new CollationLookup.CollationInfo(1025, 196610)
            },
            {
                "Arabic_CS_AI_WS",
                new CollationLookup.CollationInfo(1025, 65538)
            },
            {
                "Arabic_CS_AI_KS",
                new CollationLookup.CollationInfo(1025, 131074)
            },
            {
                "Arabic_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(1025, 2)
            },
            {
                "Arabic_CS_AS",
                new CollationLookup.CollationInfo(1025, 196608)
            },
            {
                "Arabic_CS_AS_WS",
                new CollationLookup.CollationInfo(1025, 65536)
            },
            {
                "Arabic_CS_AS_KS",
                new CollationLookup.CollationInfo(1025, 131072)
            },
            {
                "Arabic_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(1025, 0)
            },
            {
                "Azeri_Cyrillic_90_CI_AI",
                new CollationLookup.CollationInfo(2092, 196611)
            },
            {
                "Azeri_Cyrillic_90_CI_AI_WS",
                new CollationLookup.CollationInfo(2092, 65539)
            },
            {
                "Azeri_Cyrillic_90_CI_AI_KS",
                new CollationLookup.CollationInfo(2092, 131075)
            },
            {
                "Azeri_Cyrillic_90_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(2092, 3)
            },
            {
                "Azeri_Cyrillic_90_CI_AS",
                new CollationLookup.CollationInfo(2092, 196609)
            },
            {
                "Azeri_Cyrillic_90_CI_AS_WS",
                new CollationLookup.CollationInfo(2092, 65537)
            },
            {
                "Azeri_Cyrillic_90_CI_AS_KS",
                new CollationLookup.CollationInfo(2092, 131073)
            },
            {
                "Azeri_Cyrillic_90_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(2092, 1)
            },
            {
                "Azeri_Cyrillic_90_CS_AI",
                new CollationLookup.CollationInfo(2092, 196610)
            },
            {
                "Azeri_Cyrillic_90_CS_AI_WS",
                new CollationLookup.CollationInfo(2092, 65538)
            },
            {
                "Azeri_Cyrillic_90_CS_AI_KS",
                new CollationLookup.CollationInfo(2092, 131074)
            },
            {
                "Azeri_Cyrillic_90_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(2092, 2)
            },
            {
                "Azeri_Cyrillic_90_CS_AS",
                new CollationLookup.CollationInfo(2092, 196608)
            },
            {
                "Azeri_Cyrillic_90_CS_AS_WS",
                new CollationLookup.CollationInfo(2092, 65536)
            },
            {
                "Azeri_Cyrillic_90_CS_AS_KS",
                new CollationLookup.CollationInfo(2092, 131072)
            },
            {
                "Azeri_Cyrillic_90_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(2092, 0)
            },
            {
                "Azeri_Latin_90_CI_AI",
                new CollationLookup.CollationInfo(1068, 196611)
            },
            {
                "Azeri_Latin_90_CI_AI_WS",
                new CollationLookup.CollationInfo(1068, 65539)
            },
            {
                "Azeri_Latin_90_CI_AI_KS",
                new CollationLookup.CollationInfo(1068, 131075)
            },
            {
                "Azeri_Latin_90_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(1068, 3)
            },
            {
                "Azeri_Latin_90_CI_AS",
                new CollationLookup.CollationInfo(1068, 196609)
            },
            {
                "Azeri_Latin_90_CI_AS_WS",
                new CollationLookup.CollationInfo(1068, 65537)
            },
            {
                "Azeri_Latin_90_CI_AS_KS",
                new CollationLookup.CollationInfo(1068, 131073)
            },
            {
                "Azeri_Latin_90_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(1068, 1)
            },
            {
                "Azeri_Latin_90_CS_AI",
                new CollationLookup.CollationInfo(1068, 196610)
            },
            {
                "Azeri_Latin_90_CS_AI_WS",
                new CollationLookup.CollationInfo(1068, 65538)
            },
            {
                "Azeri_Latin_90_CS_AI_KS",
                new CollationLookup.CollationInfo(1068, 131074)
            },
            {
                "Azeri_Latin_90_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(1068, 2)
            },
            {
                "Azeri_Latin_90_CS_AS",
                new CollationLookup.CollationInfo(1068, 196608)
            },
            {
                "Azeri_Latin_90_CS_AS_WS",
                new CollationLookup.CollationInfo(1068, 65536)
            },
            {
                "Azeri_Latin_90_CS_AS_KS",
                new CollationLookup.CollationInfo(1068, 131072)
            },
            {
                "Azeri_Latin_90_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(1068, 0)
            },
            {
                "Chinese_Hong_Kong_Stroke_90_CI_AI",
                new CollationLookup.CollationInfo(3076, 196611)
            },
            {
                "Chinese_Hong_Kong_Stroke_90_CI_AI_WS",
                new CollationLookup.CollationInfo(3076, 65539)
            },
            {
                "Chinese_Hong_Kong_Stroke_90_CI_AI_KS",
                new CollationLookup.CollationInfo(3076, 131075)
            },
            {
                "Chinese_Hong_Kong_Stroke_90_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(3076, 3)
            },
            {
                "Chinese_Hong_Kong_Stroke_90_CI_AS",
                new CollationLookup.CollationInfo(3076, 196609)
            },
            {
                "Chinese_Hong_Kong_Stroke_90_CI_AS_WS",
                new CollationLookup.CollationInfo(3076, 65537)
            },
            {
                "Chinese_Hong_Kong_Stroke_90_CI_AS_KS",
                new CollationLookup.CollationInfo(3076, 131073)
            },
            {
                "Chinese_Hong_Kong_Stroke_90_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(3076, 1)
            },
            {
                "Chinese_Hong_Kong_Stroke_90_CS_AI",
                new CollationLookup.CollationInfo(3076, 196610)
            },
            {
                "Chinese_Hong_Kong_Stroke_90_CS_AI_WS",
                new CollationLookup.CollationInfo(3076, 65538)
            },
            {
                "Chinese_Hong_Kong_Stroke_90_CS_AI_KS",
                new CollationLookup.CollationInfo(3076, 131074)
            },
            {
                "Chinese_Hong_Kong_Stroke_90_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(3076, 2)
            },
            {
                "Chinese_Hong_Kong_Stroke_90_CS_AS",
                new CollationLookup.CollationInfo(3076, 196608)
            },
            {
                "Chinese_Hong_Kong_Stroke_90_CS_AS_WS",
                new CollationLookup.CollationInfo(3076, 65536)
            },
            {
                "Chinese_Hong_Kong_Stroke_90_CS_AS_KS",
                new CollationLookup.CollationInfo(3076, 131072)
            },
            {
                "Chinese_Hong_Kong_Stroke_90_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(3076, 0)
            },
            {
                "Chinese_PRC_CI_AI",
                new CollationLookup.CollationInfo(2052, 196611)
            },
            {
                "Chinese_PRC_CI_AI_WS",
                new CollationLookup.CollationInfo(2052, 65539)
            },
            {
                "Chinese_PRC_CI_AI_KS",
                new CollationLookup.CollationInfo(2052, 131075)
            },
            {
                "Chinese_PRC_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(2052, 3)
            },
            {
                "Chinese_PRC_CI_AS",
                new CollationLookup.CollationInfo(2052, 196609)
            },
            {
                "Chinese_PRC_CI_AS_WS",
                new CollationLookup.CollationInfo(2052, 65537)
            },
            {
                "Chinese_PRC_CI_AS_KS",
                new CollationLookup.CollationInfo(2052, 131073)
            },
            {
                "Chinese_PRC_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(2052, 1)
            },
            {
                "Chinese_PRC_CS_AI",
                new CollationLookup.CollationInfo(2052, 196610)
            },
            {
                "Chinese_PRC_CS_AI_WS",
                new CollationLookup.CollationInfo(2052, 65538)
            },
            {
                "Chinese_PRC_CS_AI_KS",
                new CollationLookup.CollationInfo(2052, 131074)
            },
            {
                "Chinese_PRC_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(2052, 2)
            },
            {
                "Chinese_PRC_CS_AS",
                new CollationLookup.CollationInfo(2052, 196608)
            },
            {
                "Chinese_PRC_CS_AS_WS",
                new CollationLookup.CollationInfo(2052, 65536)
            },
            {
                "Chinese_PRC_CS_AS_KS",
                new CollationLookup.CollationInfo(2052, 131072)
            },
            {
                "Chinese_PRC_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(2052, 0)
            },
            {
                "Chinese_PRC_90_CI_AI",
                new CollationLookup.CollationInfo(2052, 196611)
            },
            {
                "Chinese_PRC_90_CI_AI_WS",
                new CollationLookup.CollationInfo(2052, 65539)
            },
            {
                "Chinese_PRC_90_CI_AI_KS",
                new CollationLookup.CollationInfo(2052, 131075)
            },
            {
                "Chinese_PRC_90_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(2052, 3)
            },
            {
                "Chinese_PRC_90_CI_AS",
                new CollationLookup.CollationInfo(2052, 196609)
            },
            {
                "Chinese_PRC_90_CI_AS_WS",
                new CollationLookup.CollationInfo(2052, 65537)
            },
            {
                "Chinese_PRC_90_CI_AS_KS",
                new CollationLookup.CollationInfo(2052, 131073)
            },
            {
                "Chinese_PRC_90_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(2052, 1)
            },
            {
                "Chinese_PRC_90_CS_AI",
                new CollationLookup.CollationInfo(2052, 196610)
            },
            {
                "Chinese_PRC_90_CS_AI_WS",
                new CollationLookup.CollationInfo(2052, 65538)
            },
            {
                "Chinese_PRC_90_CS_AI_KS",
                new CollationLookup.CollationInfo(2052, 131074)
            },
            {
                "Chinese_PRC_90_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(2052, 2)
            },
            {
                "Chinese_PRC_90_CS_AS",
                new CollationLookup.CollationInfo(2052, 196608)
            },
            {
                "Chinese_PRC_90_CS_AS_WS",
                new CollationLookup.CollationInfo(2052, 65536)
            },
            {
                "Chinese_PRC_90_CS_AS_KS",
                new CollationLookup.CollationInfo(2052, 131072)
            },
            {
                "Chinese_PRC_90_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(2052, 0)
            },
            {
                "Chinese_PRC_Stroke_CI_AI",
                new CollationLookup.CollationInfo(133124, 196611)
            },
            {
                "Chinese_PRC_Stroke_CI_AI_WS",
                new CollationLookup.CollationInfo(133124, 65539)
            },
            {
                "Chinese_PRC_Stroke_CI_AI_KS",
                new CollationLookup.CollationInfo(133124, 131075)
            },
            {
                "Chinese_PRC_Stroke_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(133124, 3)
            },
            {
                "Chinese_PRC_Stroke_CI_AS",
                new CollationLookup.CollationInfo(133124, 196609)
            },
            {
                "Chinese_PRC_Stroke_CI_AS_WS",
                new CollationLookup.CollationInfo(133124, 65537)
            },
            {
                "Chinese_PRC_Stroke_CI_AS_KS",
                new CollationLookup.CollationInfo(133124, 131073)
            },
            {
                "Chinese_PRC_Stroke_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(133124, 1)
            },
            {
                "Chinese_PRC_Stroke_CS_AI",
                new CollationLookup.CollationInfo(133124, 196610)
            },
            {
                "Chinese_PRC_Stroke_CS_AI_WS",
                new CollationLookup.CollationInfo(133124, 65538)
            },
            {
                "Chinese_PRC_Stroke_CS_AI_KS",
                new CollationLookup.CollationInfo(133124, 131074)
            },
            {
                "Chinese_PRC_Stroke_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(133124, 2)
            },
            {
                "Chinese_PRC_Stroke_CS_AS",
                new CollationLookup.CollationInfo(133124, 196608)
            },
            {
                "Chinese_PRC_Stroke_CS_AS_WS",
                new CollationLookup.CollationInfo(133124, 65536)
            },
            {
                "Chinese_PRC_Stroke_CS_AS_KS",
                new CollationLookup.CollationInfo(133124, 131072)
            },
            {
                "Chinese_PRC_Stroke_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(133124, 0)
            },
            {
                "Chinese_PRC_Stroke_90_CI_AI",
                new CollationLookup.CollationInfo(133124, 196611)
            },
            {
                "Chinese_PRC_Stroke_90_CI_AI_WS",
                new CollationLookup.CollationInfo(133124, 65539)
            },
            {
                "Chinese_PRC_Stroke_90_CI_AI_KS",
                new CollationLookup.CollationInfo(133124, 131075)
            },
            {
                "Chinese_PRC_Stroke_90_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(133124, 3)
            },
            {
                "Chinese_PRC_Stroke_90_CI_AS",
                new CollationLookup.CollationInfo(133124, 196609)
            },
            {
                "Chinese_PRC_Stroke_90_CI_AS_WS",
                new CollationLookup.CollationInfo(133124, 65537)
            },
            {
                "Chinese_PRC_Stroke_90_CI_AS_KS",
                new CollationLookup.CollationInfo(133124, 131073)
            },
            {
                "Chinese_PRC_Stroke_90_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(133124, 1)
            },
            {
                "Chinese_PRC_Stroke_90_CS_AI",
                new CollationLookup.CollationInfo(133124, 196610)
            },
            {
                "Chinese_PRC_Stroke_90_CS_AI_WS",
                new CollationLookup.CollationInfo(133124, 65538)
            },
            {
                "Chinese_PRC_Stroke_90_CS_AI_KS",
                new CollationLookup.CollationInfo(133124, 131074)
            },
            {
                "Chinese_PRC_Stroke_90_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(133124, 2)
            },
            {
                "Chinese_PRC_Stroke_90_CS_AS",
                new CollationLookup.CollationInfo(133124, 196608)
            },
            {
                "Chinese_PRC_Stroke_90_CS_AS_WS",
                new CollationLookup.CollationInfo(133124, 65536)
            },
            {
                "Chinese_PRC_Stroke_90_CS_AS_KS",
                new CollationLookup.CollationInfo(133124, 131072)
            },
            {
                "Chinese_PRC_Stroke_90_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(133124, 0)
            },
            {
                "Chinese_Taiwan_Bopomofo_CI_AI",
                new CollationLookup.CollationInfo(197636, 196611)
            },
            {
                "Chinese_Taiwan_Bopomofo_CI_AI_WS",
                new CollationLookup.CollationInfo(197636, 65539)
            },
            {
                "Chinese_Taiwan_Bopomofo_CI_AI_KS",
                new CollationLookup.CollationInfo(197636, 131075)
            },
            {
                "Chinese_Taiwan_Bopomofo_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(197636, 3)
            },
            {
                "Chinese_Taiwan_Bopomofo_CI_AS",
                new CollationLookup.CollationInfo(197636, 196609)
            },
            {
                "Chinese_Taiwan_Bopomofo_CI_AS_WS",
                new CollationLookup.CollationInfo(197636, 65537)
            },
            {
                "Chinese_Taiwan_Bopomofo_CI_AS_KS",
                new CollationLookup.CollationInfo(197636, 131073)
            },
            {
                "Chinese_Taiwan_Bopomofo_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(197636, 1)
            },
            {
                "Chinese_Taiwan_Bopomofo_CS_AI",
                new CollationLookup.CollationInfo(197636, 196610)
            },
            {
                "Chinese_Taiwan_Bopomofo_CS_AI_WS",
                new CollationLookup.CollationInfo(197636, 65538)
            },
            {
                "Chinese_Taiwan_Bopomofo_CS_AI_KS",
                new CollationLookup.CollationInfo(197636, 131074)
            },
            {
                "Chinese_Taiwan_Bopomofo_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(197636, 2)
            },
            {
                "Chinese_Taiwan_Bopomofo_CS_AS",
                new CollationLookup.CollationInfo(197636, 196608)
            },
            {
                "Chinese_Taiwan_Bopomofo_CS_AS_WS",
                new CollationLookup.CollationInfo(197636, 65536)
            },
            {
                "Chinese_Taiwan_Bopomofo_CS_AS_KS",
                new CollationLookup.CollationInfo(197636, 131072)
            },
            {
                "Chinese_Taiwan_Bopomofo_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(197636, 0)
            },
            {
                "Chinese_Taiwan_Bopomofo_90_CI_AI",
                new CollationLookup.CollationInfo(197636, 196611)
            },
            {
                "Chinese_Taiwan_Bopomofo_90_CI_AI_WS",
                new CollationLookup.CollationInfo(197636, 65539)
            },
            {
                "Chinese_Taiwan_Bopomofo_90_CI_AI_KS",
                new CollationLookup.CollationInfo(197636, 131075)
            },
            {
                "Chinese_Taiwan_Bopomofo_90_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(197636, 3)
            },
            {
                "Chinese_Taiwan_Bopomofo_90_CI_AS",
                new CollationLookup.CollationInfo(197636, 196609)
            },
            {
                "Chinese_Taiwan_Bopomofo_90_CI_AS_WS",
                new CollationLookup.CollationInfo(197636, 65537)
            },
            {
                "Chinese_Taiwan_Bopomofo_90_CI_AS_KS",
                new CollationLookup.CollationInfo(197636, 131073)
            },
            {
                "Chinese_Taiwan_Bopomofo_90_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(197636, 1)
            },
            {
                "Chinese_Taiwan_Bopomofo_90_CS_AI",
                new CollationLookup.CollationInfo(197636, 196610)
            },
            {
                "Chinese_Taiwan_Bopomofo_90_CS_AI_WS",
                new CollationLookup.CollationInfo(197636, 65538)
            },
            {
                "Chinese_Taiwan_Bopomofo_90_CS_AI_KS",
                new CollationLookup.CollationInfo(197636, 131074)
            },
            {
                "Chinese_Taiwan_Bopomofo_90_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(197636, 2)
            },
            {
                "Chinese_Taiwan_Bopomofo_90_CS_AS",
                new CollationLookup.CollationInfo(197636, 196608)
            },
            {
                "Chinese_Taiwan_Bopomofo_90_CS_AS_WS",
                new CollationLookup.CollationInfo(197636, 65536)
            },
            {
                "Chinese_Taiwan_Bopomofo_90_CS_AS_KS",
                new CollationLookup.CollationInfo(197636, 131072)
            },
            {
                "Chinese_Taiwan_Bopomofo_90_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(197636, 0)
            },
            {
                "Chinese_Taiwan_Stroke_CI_AI",
                new CollationLookup.CollationInfo(1028, 196611)
            },
            {
                "Chinese_Taiwan_Stroke_CI_AI_WS",
                new CollationLookup.CollationInfo(1028, 65539)
            },
            {
                "Chinese_Taiwan_Stroke_CI_AI_KS",
                new CollationLookup.CollationInfo(1028, 131075)
            },
            {
                "Chinese_Taiwan_Stroke_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(1028, 3)
            },
            {
                "Chinese_Taiwan_Stroke_CI_AS",
                new CollationLookup.CollationInfo(1028, 196609)
            },
            {
                "Chinese_Taiwan_Stroke_CI_AS_WS",
                new CollationLookup.CollationInfo(1028, 65537)
            },
            {
                "Chinese_Taiwan_Stroke_CI_AS_KS",
                new CollationLookup.CollationInfo(1028, 131073)
            },
            {
                "Chinese_Taiwan_Stroke_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(1028, 1)
            },
            {
                "Chinese_Taiwan_Stroke_CS_AI",
                new CollationLookup.CollationInfo(1028, 196610)
            },
            {
                "Chinese_Taiwan_Stroke_CS_AI_WS",
                new CollationLookup.CollationInfo(1028, 65538)
            },
            {
                "Chinese_Taiwan_Stroke_CS_AI_KS",
                new CollationLookup.CollationInfo(1028, 131074)
            },
            {
                "Chinese_Taiwan_Stroke_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(1028, 2)
            },
            {
                "Chinese_Taiwan_Stroke_CS_AS",
                new CollationLookup.CollationInfo(1028, 196608)
            },
            {
                "Chinese_Taiwan_Stroke_CS_AS_WS",
                new CollationLookup.CollationInfo(1028, 65536)
            },
            {
                "Chinese_Taiwan_Stroke_CS_AS_KS",
                new CollationLookup.CollationInfo(1028, 131072)
            },
            {
                "Chinese_Taiwan_Stroke_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(1028, 0)
            },
            {
                "Chinese_Taiwan_Stroke_90_CI_AI",
                new CollationLookup.CollationInfo(1028, 196611)
            },
            {
                "Chinese_Taiwan_Stroke_90_CI_AI_WS",
                new CollationLookup.CollationInfo(1028, 65539)
            },
            {
                "Chinese_Taiwan_Stroke_90_CI_AI_KS",
                new CollationLookup.CollationInfo(1028, 131075)
            },
            {
                "Chinese_Taiwan_Stroke_90_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(1028, 3)
            },
            {
                "Chinese_Taiwan_Stroke_90_CI_AS",
                new CollationLookup.CollationInfo(1028, 196609)
            },
            {
                "Chinese_Taiwan_Stroke_90_CI_AS_WS",
                new CollationLookup.CollationInfo(1028, 65537)
            },
            {
                "Chinese_Taiwan_Stroke_90_CI_AS_KS",
                new CollationLookup.CollationInfo(1028, 131073)
            },
            {
                "Chinese_Taiwan_Stroke_90_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(1028, 1)
            },
            {
                "Chinese_Taiwan_Stroke_90_CS_AI",
                new CollationLookup.CollationInfo(1028, 196610)
            },
            {
                "Chinese_Taiwan_Stroke_90_CS_AI_WS",
                new CollationLookup.CollationInfo(1028, 65538)
            },
            {
                "Chinese_Taiwan_Stroke_90_CS_AI_KS",
                new CollationLookup.CollationInfo(1028, 131074)
            },
            {
                "Chinese_Taiwan_Stroke_90_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(1028, 2)
            },
            {
                "Chinese_Taiwan_Stroke_90_CS_AS",
                new CollationLookup.CollationInfo(1028, 196608)
            },
            {
                "Chinese_Taiwan_Stroke_90_CS_AS_WS",
                new CollationLookup.CollationInfo(1028, 65536)
            },
            {
                "Chinese_Taiwan_Stroke_90_CS_AS_KS",
                new CollationLookup.CollationInfo(1028, 131072)
            },
            {
                "Chinese_Taiwan_Stroke_90_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(1028, 0)
            },
            {
                "Croatian_CI_AI",
                new CollationLookup.CollationInfo(1050, 196611)
            },
            {
                "Croatian_CI_AI_WS",
                new CollationLookup.CollationInfo(1050, 65539)
            },
            {
                "Croatian_CI_AI_KS",
                new CollationLookup.CollationInfo(1050, 131075)
            },
            {
                "Croatian_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(1050, 3)
            },
            {
                "Croatian_CI_AS",
                new CollationLookup.CollationInfo(1050, 196609)
            },
            {
                "Croatian_CI_AS_WS",
                new CollationLookup.CollationInfo(1050, 65537)
            },
            {
                "Croatian_CI_AS_KS",
                new CollationLookup.CollationInfo(1050, 131073)
            },
            {
                "Croatian_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(1050, 1)
            },
            {
                "Croatian_CS_AI",
                new CollationLookup.CollationInfo(1050, 196610)
            },
            {
                "Croatian_CS_AI_WS",
                new CollationLookup.CollationInfo(1050, 65538)
            },
            {
                "Croatian_CS_AI_KS",
                new CollationLookup.CollationInfo(1050, 131074)
            },
            {
                "Croatian_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(1050, 2)
            },
            {
                "Croatian_CS_AS",
                new CollationLookup.CollationInfo(1050, 196608)
            },
            {
                "Croatian_CS_AS_WS",
                new CollationLookup.CollationInfo(1050, 65536)
            },
            {
                "Croatian_CS_AS_KS",
                new CollationLookup.CollationInfo(1050, 131072)
            },
            {
                "Croatian_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(1050, 0)
            },
            {
                "Cyrillic_General_CI_AI",
                new CollationLookup.CollationInfo(1049, 196611)
            },
            {
                "Cyrillic_General_CI_AI_WS",
                new CollationLookup.CollationInfo(1049, 65539)
            },
            {
                "Cyrillic_General_CI_AI_KS",
                new CollationLookup.CollationInfo(1049, 131075)
            },
            {
                "Cyrillic_General_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(1049, 3)
            },
            {
                "Cyrillic_General_CI_AS",
                new CollationLookup.CollationInfo(1049, 196609)
            },
            {
                "Cyrillic_General_CI_AS_WS",
                new CollationLookup.CollationInfo(1049, 65537)
            },
            {
                "Cyrillic_General_CI_AS_KS",
                new CollationLookup.CollationInfo(1049, 131073)
            },
            {
                "Cyrillic_General_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(1049, 1)
            },
            {
                "Cyrillic_General_CS_AI",
                new CollationLookup.CollationInfo(1049, 196610)
            },
            {
                "Cyrillic_General_CS_AI_WS",
                new CollationLookup.CollationInfo(1049, 65538)
            },
            {
                "Cyrillic_General_CS_AI_KS",
                new CollationLookup.CollationInfo(1049, 131074)
            },
            {
                "Cyrillic_General_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(1049, 2)
            },
            {
                "Cyrillic_General_CS_AS",
                new CollationLookup.CollationInfo(1049, 196608)
            },
            {
                "Cyrillic_General_CS_AS_WS",
                new CollationLookup.CollationInfo(1049, 65536)
            },
            {
                "Cyrillic_General_CS_AS_KS",
                new CollationLookup.CollationInfo(1049, 131072)
            },
            {
                "Cyrillic_General_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(1049, 0)
            },
            {
                "Czech_CI_AI",
                new CollationLookup.CollationInfo(1029, 196611)
            },
            {
                "Czech_CI_AI_WS",
                new CollationLookup.CollationInfo(1029, 65539)
            },
            {
                "Czech_CI_AI_KS",
                new CollationLookup.CollationInfo(1029, 131075)
            },
            {
                "Czech_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(1029, 3)
            },
            {
                "Czech_CI_AS",
                new CollationLookup.CollationInfo(1029, 196609)
            },
            {
                "Czech_CI_AS_WS",
                new CollationLookup.CollationInfo(1029, 65537)
            },
            {
                "Czech_CI_AS_KS",
                new CollationLookup.CollationInfo(1029, 131073)
            },
            {
                "Czech_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(1029, 1)
            },
            {
                "Czech_CS_AI",
                new CollationLookup.CollationInfo(1029, 196610)
            },
            {
                "Czech_CS_AI_WS",
                new CollationLookup.CollationInfo(1029, 65538)
            },
            {
                "Czech_CS_AI_KS",
                new CollationLookup.CollationInfo(1029, 131074)
            },
            {
                "Czech_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(1029, 2)
            },
            {
                "Czech_CS_AS",
                new CollationLookup.CollationInfo(1029, 196608)
            },
            {
                "Czech_CS_AS_WS",
                new CollationLookup.CollationInfo(1029, 65536)
            },
            {
                "Czech_CS_AS_KS",
                new CollationLookup.CollationInfo(1029, 131072)
            },
            {
                "Czech_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(1029, 0)
            },
            {
                "Danish_Norwegian_CI_AI",
                new CollationLookup.CollationInfo(1030, 196611)
            },
            {
                "Danish_Norwegian_CI_AI_WS",
                new CollationLookup.CollationInfo(1030, 65539)
            },
            {
                "Danish_Norwegian_CI_AI_KS",
                new CollationLookup.CollationInfo(1030, 131075)
            },
            {
                "Danish_Norwegian_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(1030, 3)
            },
            {
                "Danish_Norwegian_CI_AS",
                new CollationLookup.CollationInfo(1030, 196609)
            },
            {
                "Danish_Norwegian_CI_AS_WS",
                new CollationLookup.CollationInfo(1030, 65537)
            },
            {
                "Danish_Norwegian_CI_AS_KS",
                new CollationLookup.CollationInfo(1030, 131073)
            },
            {
                "Danish_Norwegian_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(1030, 1)
            },
            {
                "Danish_Norwegian_CS_AI",
                new CollationLookup.CollationInfo(1030, 196610)
            },
            {
                "Danish_Norwegian_CS_AI_WS",
                new CollationLookup.CollationInfo(1030, 65538)
            },
            {
                "Danish_Norwegian_CS_AI_KS",
                new CollationLookup.CollationInfo(1030, 131074)
            },
            {
                "Danish_Norwegian_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(1030, 2)
            },
            {
                "Danish_Norwegian_CS_AS",
                new CollationLookup.CollationInfo(1030, 196608)
            },
            {
                "Danish_Norwegian_CS_AS_WS",
                new CollationLookup.CollationInfo(1030, 65536)
            },
            {
                "Danish_Norwegian_CS_AS_KS",
                new CollationLookup.CollationInfo(1030, 131072)
            },
            {
                "Danish_Norwegian_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(1030, 0)
            },
            {
                "Divehi_90_CI_AI",
                new CollationLookup.CollationInfo(1125, 196611)
            },
            {
                "Divehi_90_CI_AI_WS",
                new CollationLookup.CollationInfo(1125, 65539)
            },
            {
                "Divehi_90_CI_AI_KS",
                new CollationLookup.CollationInfo(1125, 131075)
            },
            {
                "Divehi_90_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(1125, 3)
            },
            {
                "Divehi_90_CI_AS",
                new CollationLookup.CollationInfo(1125, 196609)
            },
            {
                "Divehi_90_CI_AS_WS",
                new CollationLookup.CollationInfo(1125, 65537)
            },
            {
                "Divehi_90_CI_AS_KS",
                new CollationLookup.CollationInfo(1125, 131073)
            },
            {
                "Divehi_90_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(1125, 1)
            },
            {
                "Divehi_90_CS_AI",
                new CollationLookup.CollationInfo(1125, 196610)
            },
            {
                "Divehi_90_CS_AI_WS",
                new CollationLookup.CollationInfo(1125, 65538)
            },
            {
                "Divehi_90_CS_AI_KS",
                new CollationLookup.CollationInfo(1125, 131074)
            },
            {
                "Divehi_90_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(1125, 2)
            },
            {
                "Divehi_90_CS_AS",
                new CollationLookup.CollationInfo(1125, 196608)
            },
            {
                "Divehi_90_CS_AS_WS",
                new CollationLookup.CollationInfo(1125, 65536)
            },
            {
                "Divehi_90_CS_AS_KS",
                new CollationLookup.CollationInfo(1125, 131072)
            },
            {
                "Divehi_90_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(1125, 0)
            },
            {
                "Estonian_CI_AI",
                new CollationLookup.CollationInfo(1061, 196611)
            },
            {
                "Estonian_CI_AI_WS",
                new CollationLookup.CollationInfo(1061, 65539)
            },
            {
                "Estonian_CI_AI_KS",
                new CollationLookup.CollationInfo(1061, 131075)
            },
            {
                "Estonian_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(1061, 3)
            },
            {
                "Estonian_CI_AS",
                new CollationLookup.CollationInfo(1061, 196609)
            },
            {
                "Estonian_CI_AS_WS",
                new CollationLookup.CollationInfo(1061, 65537)
            },
            {
                "Estonian_CI_AS_KS",
                new CollationLookup.CollationInfo(1061, 131073)
            },
            {
                "Estonian_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(1061, 1)
            },
            {
                "Estonian_CS_AI",
                new CollationLookup.CollationInfo(1061, 196610)
            },
            {
                "Estonian_CS_AI_WS",
                new CollationLookup.CollationInfo(1061, 65538)
            },
            {
                "Estonian_CS_AI_KS",
                new CollationLookup.CollationInfo(1061, 131074)
            },
            {
                "Estonian_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(1061, 2)
            },
            {
                "Estonian_CS_AS",
                new CollationLookup.CollationInfo(1061, 196608)
            },
            {
                "Estonian_CS_AS_WS",
                new CollationLookup.CollationInfo(1061, 65536)
            },
            {
                "Estonian_CS_AS_KS",
                new CollationLookup.CollationInfo(1061, 131072)
            },
            {
                "Estonian_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(1061, 0)
            },
            {
                "Finnish_Swedish_CI_AI",
                new CollationLookup.CollationInfo(1035, 196611)
            },
            {
                "Finnish_Swedish_CI_AI_WS",
                new CollationLookup.CollationInfo(1035, 65539)
            },
            {
                "Finnish_Swedish_CI_AI_KS",
                new CollationLookup.CollationInfo(1035, 131075)
            },
            {
                "Finnish_Swedish_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(1035, 3)
            },
            {
                "Finnish_Swedish_CI_AS",
                new CollationLookup.CollationInfo(1035, 196609)
            },
            {
                "Finnish_Swedish_CI_AS_WS",
                new CollationLookup.CollationInfo(1035, 65537)
            },
            {
                "Finnish_Swedish_CI_AS_KS",
                new CollationLookup.CollationInfo(1035, 131073)
            },
            {
                "Finnish_Swedish_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(1035, 1)
            },
            {
                "Finnish_Swedish_CS_AI",
                new CollationLookup.CollationInfo(1035, 196610)
            },
            {
                "Finnish_Swedish_CS_AI_WS",
                new CollationLookup.CollationInfo(1035, 65538)
            },
            {
                "Finnish_Swedish_CS_AI_KS",
                new CollationLookup.CollationInfo(1035, 131074)
            },
            {
                "Finnish_Swedish_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(1035, 2)
            },
            {
                "Finnish_Swedish_CS_AS",
                new CollationLookup.CollationInfo(1035, 196608)
            },
            {
                "Finnish_Swedish_CS_AS_WS",
                new CollationLookup.CollationInfo(1035, 65536)
            },
            {
                "Finnish_Swedish_CS_AS_KS",
                new CollationLookup.CollationInfo(1035, 131072)
            },
            {
                "Finnish_Swedish_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(1035, 0)
            },
            {
                "French_CI_AI",
                new CollationLookup.CollationInfo(1036, 196611)
            },
            {
                "French_CI_AI_WS",
                new CollationLookup.CollationInfo(1036, 65539)
            },
            {
                "French_CI_AI_KS",
                new CollationLookup.CollationInfo(1036, 131075)
            },
            {
                "French_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(1036, 3)
            },
            {
                "French_CI_AS",
                new CollationLookup.CollationInfo(1036, 196609)
            },
            {
                "French_CI_AS_WS",
                new CollationLookup.CollationInfo(1036, 65537)
            },
            {
                "French_CI_AS_KS",
                new CollationLookup.CollationInfo(1036, 131073)
            },
            {
                "French_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(1036, 1)
            },
            {
                "French_CS_AI",
                new CollationLookup.CollationInfo(1036, 196610)
            },
            {
                "French_CS_AI_WS",
                new CollationLookup.CollationInfo(1036, 65538)
            },
            {
                "French_CS_AI_KS",
                new CollationLookup.CollationInfo(1036, 131074)
            },
            {
                "French_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(1036, 2)
            },
            {
                "French_CS_AS",
                new CollationLookup.CollationInfo(1036, 196608)
            },
            {
                "French_CS_AS_WS",
                new CollationLookup.CollationInfo(1036, 65536)
            },
            {
                "French_CS_AS_KS",
                new CollationLookup.CollationInfo(1036, 131072)
            },
            {
                "French_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(1036, 0)
            },
            {
                "Georgian_Modern_Sort_CI_AI",
                new CollationLookup.CollationInfo(66615, 196611)
            },
            {
                "Georgian_Modern_Sort_CI_AI_WS",
                new CollationLookup.CollationInfo(66615, 65539)
            },
            {
                "Georgian_Modern_Sort_CI_AI_KS",
                new CollationLookup.CollationInfo(66615, 131075)
            },
            {
                "Georgian_Modern_Sort_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(66615, 3)
            },
            {
                "Georgian_Modern_Sort_CI_AS",
                new CollationLookup.CollationInfo(66615, 196609)
            },
            {
                "Georgian_Modern_Sort_CI_AS_WS",
                new CollationLookup.CollationInfo(66615, 65537)
            },
            {
                "Georgian_Modern_Sort_CI_AS_KS",
                new CollationLookup.CollationInfo(66615, 131073)
            },
            {
                "Georgian_Modern_Sort_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(66615, 1)
            },
            {
                "Georgian_Modern_Sort_CS_AI",
                new CollationLookup.CollationInfo(66615, 196610)
            },
            {
                "Georgian_Modern_Sort_CS_AI_WS",
                new CollationLookup.CollationInfo(66615, 65538)
            },
            {
                "Georgian_Modern_Sort_CS_AI_KS",
                new CollationLookup.CollationInfo(66615, 131074)
            },
            {
                "Georgian_Modern_Sort_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(66615, 2)
            },
            {
                "Georgian_Modern_Sort_CS_AS",
                new CollationLookup.CollationInfo(66615, 196608)
            },
            {
                "Georgian_Modern_Sort_CS_AS_WS",
                new CollationLookup.CollationInfo(66615, 65536)
            },
            {
                "Georgian_Modern_Sort_CS_AS_KS",
                new CollationLookup.CollationInfo(66615, 131072)
            },
            {
                "Georgian_Modern_Sort_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(66615, 0)
            },
            {
                "German_PhoneBook_CI_AI",
                new CollationLookup.CollationInfo(66567, 196611)
            },
            {
                "German_PhoneBook_CI_AI_WS",
                new CollationLookup.CollationInfo(66567, 65539)
            },
            {
                "German_PhoneBook_CI_AI_KS",
                new CollationLookup.CollationInfo(66567, 131075)
            },
            {
                "German_PhoneBook_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(66567, 3)
            },
            {
                "German_PhoneBook_CI_AS",
                new CollationLookup.CollationInfo(66567, 196609)
            },
            {
                "German_PhoneBook_CI_AS_WS",
                new CollationLookup.CollationInfo(66567, 65537)
            },
            {
                "German_PhoneBook_CI_AS_KS",
                new CollationLookup.CollationInfo(66567, 131073)
            },
            {
                "German_PhoneBook_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(66567, 1)
            },
            {
                "German_PhoneBook_CS_AI",
                new CollationLookup.CollationInfo(66567, 196610)
            },
            {
                "German_PhoneBook_CS_AI_WS",
                new CollationLookup.CollationInfo(66567, 65538)
            },
            {
                "German_PhoneBook_CS_AI_KS",
                new CollationLookup.CollationInfo(66567, 131074)
            },
            {
                "German_PhoneBook_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(66567, 2)
            },
            {
                "German_PhoneBook_CS_AS",
                new CollationLookup.CollationInfo(66567, 196608)
            },
            {
                "German_PhoneBook_CS_AS_WS",
                new CollationLookup.CollationInfo(66567, 65536)
            },
            {
                "German_PhoneBook_CS_AS_KS",
                new CollationLookup.CollationInfo(66567, 131072)
            },
            {
                "German_PhoneBook_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(66567, 0)
            },
            {
                "Greek_CI_AI",
                new CollationLookup.CollationInfo(1032, 196611)
            },
            {
                "Greek_CI_AI_WS",
                new CollationLookup.CollationInfo(1032, 65539)
            },
            {
                "Greek_CI_AI_KS",
                new CollationLookup.CollationInfo(1032, 131075)
            },
            {
                "Greek_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(1032, 3)
            },
            {
                "Greek_CI_AS",
                new CollationLookup.CollationInfo(1032, 196609)
            },
            {
                "Greek_CI_AS_WS",
                new CollationLookup.CollationInfo(1032, 65537)
            },
            {
                "Greek_CI_AS_KS",
                new CollationLookup.CollationInfo(1032, 131073)
            },
            {
                "Greek_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(1032, 1)
            },
            {
                "Greek_CS_AI",
                new CollationLookup.CollationInfo(1032, 196610)
            },
            {
                "Greek_CS_AI_WS",
                new CollationLookup.CollationInfo(1032, 65538)
            },
            {
                "Greek_CS_AI_KS",
                new CollationLookup.CollationInfo(1032, 131074)
            },
            {
                "Greek_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(1032, 2)
            },
            {
                "Greek_CS_AS",
                new CollationLookup.CollationInfo(1032, 196608)
            },
            {
                "Greek_CS_AS_WS",
                new CollationLookup.CollationInfo(1032, 65536)
            },
            {
                "Greek_CS_AS_KS",
                new CollationLookup.CollationInfo(1032, 131072)
            },
            {
                "Greek_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(1032, 0)
            },
            {
                "Hebrew_CI_AI",
                new CollationLookup.CollationInfo(1037, 196611)
            },
            {
                "Hebrew_CI_AI_WS",
                new CollationLookup.CollationInfo(1037, 65539)
            },
            {
                "Hebrew_CI_AI_KS",
                new CollationLookup.CollationInfo(1037, 131075)
            },
            {
                "Hebrew_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(1037, 3)
            },
            {
                "Hebrew_CI_AS",
                new CollationLookup.CollationInfo(1037, 196609)
            },
            {
                "Hebrew_CI_AS_WS",
                new CollationLookup.CollationInfo(1037, 65537)
            },
            {
                "Hebrew_CI_AS_KS",
                new CollationLookup.CollationInfo(1037, 131073)
            },
            {
                "Hebrew_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(1037, 1)
            },
            {
                "Hebrew_CS_AI",
                new CollationLookup.CollationInfo(1037, 196610)
            },
            {
                "Hebrew_CS_AI_WS",
                new CollationLookup.CollationInfo(1037, 65538)
            },
            {
                "Hebrew_CS_AI_KS",
                new CollationLookup.CollationInfo(1037, 131074)
            },
            {
                "Hebrew_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(1037, 2)
            },
            {
                "Hebrew_CS_AS",
                new CollationLookup.CollationInfo(1037, 196608)
            },
            {
                "Hebrew_CS_AS_WS",
                new CollationLookup.CollationInfo(1037, 65536)
            },
            {
                "Hebrew_CS_AS_KS",
                new CollationLookup.CollationInfo(1037, 131072)
            },
            {
                "Hebrew_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(1037, 0)
            },
            {
                "Hungarian_CI_AI",
                new CollationLookup.CollationInfo(1038, 196611)
            },
            {
                "Hungarian_CI_AI_WS",
                new CollationLookup.CollationInfo(1038, 65539)
            },
            {
                "Hungarian_CI_AI_KS",
                new CollationLookup.CollationInfo(1038, 131075)
            },
            {
                "Hungarian_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(1038, 3)
            },
            {
                "Hungarian_CI_AS",
                new CollationLookup.CollationInfo(1038, 196609)
            },
            {
                "Hungarian_CI_AS_WS",
                new CollationLookup.CollationInfo(1038, 65537)
            },
            {
                "Hungarian_CI_AS_KS",
                new CollationLookup.CollationInfo(1038, 131073)
            },
            {
                "Hungarian_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(1038, 1)
            },
            {
                "Hungarian_CS_AI",
                new CollationLookup.CollationInfo(1038, 196610)
            },
            {
                "Hungarian_CS_AI_WS",
                new CollationLookup.CollationInfo(1038, 65538)
            },
            {
                "Hungarian_CS_AI_KS",
                new CollationLookup.CollationInfo(1038, 131074)
            },
            {
                "Hungarian_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(1038, 2)
            },
            {
                "Hungarian_CS_AS",
                new CollationLookup.CollationInfo(1038, 196608)
            },
            {
                "Hungarian_CS_AS_WS",
                new CollationLookup.CollationInfo(1038, 65536)
            },
            {
                "Hungarian_CS_AS_KS",
                new CollationLookup.CollationInfo(1038, 131072)
            },
            {
                "Hungarian_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(1038, 0)
            },
            {
                "Hungarian_Technical_CI_AI",
                new CollationLookup.CollationInfo(66574, 196611)
            },
            {
                "Hungarian_Technical_CI_AI_WS",
                new CollationLookup.CollationInfo(66574, 65539)
            },
            {
                "Hungarian_Technical_CI_AI_KS",
                new CollationLookup.CollationInfo(66574, 131075)
            },
            {
                "Hungarian_Technical_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(66574, 3)
            },
            {
                "Hungarian_Technical_CI_AS",
                new CollationLookup.CollationInfo(66574, 196609)
            },
            {
                "Hungarian_Technical_CI_AS_WS",
                new CollationLookup.CollationInfo(66574, 65537)
            },
            {
                "Hungarian_Technical_CI_AS_KS",
                new CollationLookup.CollationInfo(66574, 131073)
            },
            {
                "Hungarian_Technical_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(66574, 1)
            },
            {
                "Hungarian_Technical_CS_AI",
                new CollationLookup.CollationInfo(66574, 196610)
            },
            {
                "Hungarian_Technical_CS_AI_WS",
                new CollationLookup.CollationInfo(66574, 65538)
            },
            {
                "Hungarian_Technical_CS_AI_KS",
                new CollationLookup.CollationInfo(66574, 131074)
            },
            {
                "Hungarian_Technical_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(66574, 2)
            },
            {
                "Hungarian_Technical_CS_AS",
                new CollationLookup.CollationInfo(66574, 196608)
            },
            {
                "Hungarian_Technical_CS_AS_WS",
                new CollationLookup.CollationInfo(66574, 65536)
            },
            {
                "Hungarian_Technical_CS_AS_KS",
                new CollationLookup.CollationInfo(66574, 131072)
            },
            {
                "Hungarian_Technical_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(66574, 0)
            },
            {
                "Icelandic_CI_AI",
                new CollationLookup.CollationInfo(1039, 196611)
            },
            {
                "Icelandic_CI_AI_WS",
                new CollationLookup.CollationInfo(1039, 65539)
            },
            {
                "Icelandic_CI_AI_KS",
                new CollationLookup.CollationInfo(1039, 131075)
            },
            {
                "Icelandic_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(1039, 3)
            },
            {
                "Icelandic_CI_AS",
                new CollationLookup.CollationInfo(1039, 196609)
            },
            {
                "Icelandic_CI_AS_WS",
                new CollationLookup.CollationInfo(1039, 65537)
            },
            {
                "Icelandic_CI_AS_KS",
                new CollationLookup.CollationInfo(1039, 131073)
            },
            {
                "Icelandic_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(1039, 1)
            },
            {
                "Icelandic_CS_AI",
                new CollationLookup.CollationInfo(1039, 196610)
            },
            {
                "Icelandic_CS_AI_WS",
                new CollationLookup.CollationInfo(1039, 65538)
            },
            {
                "Icelandic_CS_AI_KS",
                new CollationLookup.CollationInfo(1039, 131074)
            },
            {
                "Icelandic_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(1039, 2)
            },
            {
                "Icelandic_CS_AS",
                new CollationLookup.CollationInfo(1039, 196608)
            },
            {
                "Icelandic_CS_AS_WS",
                new CollationLookup.CollationInfo(1039, 65536)
            },
            {
                "Icelandic_CS_AS_KS",
                new CollationLookup.CollationInfo(1039, 131072)
            },
            {
                "Icelandic_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(1039, 0)
            },
            {
                "Indic_General_90_CI_AI",
                new CollationLookup.CollationInfo(1081, 196611)
            },
            {
                "Indic_General_90_CI_AI_WS",
                new CollationLookup.CollationInfo(1081, 65539)
            },
            {
                "Indic_General_90_CI_AI_KS",
                new CollationLookup.CollationInfo(1081, 131075)
            },
            {
                "Indic_General_90_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(1081, 3)
            },
            {
                "Indic_General_90_CI_AS",
                new CollationLookup.CollationInfo(1081, 196609)
            },
            {
                "Indic_General_90_CI_AS_WS",
                new CollationLookup.CollationInfo(1081, 65537)
            },
            {
                "Indic_General_90_CI_AS_KS",
                new CollationLookup.CollationInfo(1081, 131073)
            },
            {
                "Indic_General_90_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(1081, 1)
            },
            {
                "Indic_General_90_CS_AI",
                new CollationLookup.CollationInfo(1081, 196610)
            },
            {
                "Indic_General_90_CS_AI_WS",
                new CollationLookup.CollationInfo(1081, 65538)
            },
            {
                "Indic_General_90_CS_AI_KS",
                new CollationLookup.CollationInfo(1081, 131074)
            },
            {
                "Indic_General_90_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(1081, 2)
            },
            {
                "Indic_General_90_CS_AS",
                new CollationLookup.CollationInfo(1081, 196608)
            },
            {
                "Indic_General_90_CS_AS_WS",
                new CollationLookup.CollationInfo(1081, 65536)
            },
            {
                "Indic_General_90_CS_AS_KS",
                new CollationLookup.CollationInfo(1081, 131072)
            },
            {
                "Indic_General_90_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(1081, 0)
            },
            {
                "Japanese_CI_AI",
                new CollationLookup.CollationInfo(1041, 196611)
            },
            {
                "Japanese_CI_AI_WS",
                new CollationLookup.CollationInfo(1041, 65539)
            },
            {
                "Japanese_CI_AI_KS",
                new CollationLookup.CollationInfo(1041, 131075)
            },
            {
                "Japanese_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(1041, 3)
            },
            {
                "Japanese_CI_AS",
                new CollationLookup.CollationInfo(1041, 196609)
            },
            {
                "Japanese_CI_AS_WS",
                new CollationLookup.CollationInfo(1041, 65537)
            },
            {
                "Japanese_CI_AS_KS",
                new CollationLookup.CollationInfo(1041, 131073)
            },
            {
                "Japanese_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(1041, 1)
            },
            {
                "Japanese_CS_AI",
                new CollationLookup.CollationInfo(1041, 196610)
            },
            {
                "Japanese_CS_AI_WS",
                new CollationLookup.CollationInfo(1041, 65538)
            },
            {
                "Japanese_CS_AI_KS",
                new CollationLookup.CollationInfo(1041, 131074)
            },
            {
                "Japanese_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(1041, 2)
            },
            {
                "Japanese_CS_AS",
                new CollationLookup.CollationInfo(1041, 196608)
            },
            {
                "Japanese_CS_AS_WS",
                new CollationLookup.CollationInfo(1041, 65536)
            },
            {
                "Japanese_CS_AS_KS",
                new CollationLookup.CollationInfo(1041, 131072)
            },
            {
                "Japanese_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(1041, 0)
            },
            {
                "Japanese_90_CI_AI",
                new CollationLookup.CollationInfo(1041, 196611)
            },
            {
                "Japanese_90_CI_AI_WS",
                new CollationLookup.CollationInfo(1041, 65539)
            },
            {
                "Japanese_90_CI_AI_KS",
                new CollationLookup.CollationInfo(1041, 131075)
            },
            {
                "Japanese_90_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(1041, 3)
            },
            {
                "Japanese_90_CI_AS",
                new CollationLookup.CollationInfo(1041, 196609)
            },
            {
                "Japanese_90_CI_AS_WS",
                new CollationLookup.CollationInfo(1041, 65537)
            },
            {
                "Japanese_90_CI_AS_KS",
                new CollationLookup.CollationInfo(1041, 131073)
            },
            {
                "Japanese_90_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(1041, 1)
            },
            {
                "Japanese_90_CS_AI",
                new CollationLookup.CollationInfo(1041, 196610)
            },
            {
                "Japanese_90_CS_AI_WS",
                new CollationLookup.CollationInfo(1041, 65538)
            },
            {
                "Japanese_90_CS_AI_KS",
                new CollationLookup.CollationInfo(1041, 131074)
            },
            {
                "Japanese_90_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(1041, 2)
            },
            {
                "Japanese_90_CS_AS",
                new CollationLookup.CollationInfo(1041, 196608)
            },
            {
                "Japanese_90_CS_AS_WS",
                new CollationLookup.CollationInfo(1041, 65536)
            },
            {
                "Japanese_90_CS_AS_KS",
                new CollationLookup.CollationInfo(1041, 131072)
            },
            {
                "Japanese_90_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(1041, 0)
            },
            {
                "Japanese_Unicode_CI_AI",
                new CollationLookup.CollationInfo(66577, 196611)
            },
            {
                "Japanese_Unicode_CI_AI_WS",
                new CollationLookup.CollationInfo(66577, 65539)
            },
            {
                "Japanese_Unicode_CI_AI_KS",
                new CollationLookup.CollationInfo(66577, 131075)
            },
            {
                "Japanese_Unicode_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(66577, 3)
            },
            {
                "Japanese_Unicode_CI_AS",
                new CollationLookup.CollationInfo(66577, 196609)
            },
            {
                "Japanese_Unicode_CI_AS_WS",
                new CollationLookup.CollationInfo(66577, 65537)
            },
            {
                "Japanese_Unicode_CI_AS_KS",
                new CollationLookup.CollationInfo(66577, 131073)
            },
            {
                "Japanese_Unicode_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(66577, 1)
            },
            {
                "Japanese_Unicode_CS_AI",
                new CollationLookup.CollationInfo(66577, 196610)
            },
            {
                "Japanese_Unicode_CS_AI_WS",
                new CollationLookup.CollationInfo(66577, 65538)
            },
            {
                "Japanese_Unicode_CS_AI_KS",
                new CollationLookup.CollationInfo(66577, 131074)
            },
            {
                "Japanese_Unicode_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(66577, 2)
            },
            {
                "Japanese_Unicode_CS_AS",
                new CollationLookup.CollationInfo(66577, 196608)
            },
            {
                "Japanese_Unicode_CS_AS_WS",
                new CollationLookup.CollationInfo(66577, 65536)
            },
            {
                "Japanese_Unicode_CS_AS_KS",
                new CollationLookup.CollationInfo(66577, 131072)
            },
            {
                "Japanese_Unicode_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(66577, 0)
            },
            {
                "Kazakh_90_CI_AI",
                new CollationLookup.CollationInfo(1087, 196611)
            },
            {
                "Kazakh_90_CI_AI_WS",
                new CollationLookup.CollationInfo(1087, 65539)
            },
            {
                "Kazakh_90_CI_AI_KS",
                new CollationLookup.CollationInfo(1087, 131075)
            },
            {
                "Kazakh_90_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(1087, 3)
            },
            {
                "Kazakh_90_CI_AS",
                new CollationLookup.CollationInfo(1087, 196609)
            },
            {
                "Kazakh_90_CI_AS_WS",
                new CollationLookup.CollationInfo(1087, 65537)
            },
            {
                "Kazakh_90_CI_AS_KS",
                new CollationLookup.CollationInfo(1087, 131073)
            },
            {
                "Kazakh_90_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(1087, 1)
            },
            {
                "Kazakh_90_CS_AI",
                new CollationLookup.CollationInfo(1087, 196610)
            },
            {
                "Kazakh_90_CS_AI_WS",
                new CollationLookup.CollationInfo(1087, 65538)
            },
            {
                "Kazakh_90_CS_AI_KS",
                new CollationLookup.CollationInfo(1087, 131074)
            },
            {
                "Kazakh_90_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(1087, 2)
            },
            {
                "Kazakh_90_CS_AS",
                new CollationLookup.CollationInfo(1087, 196608)
            },
            {
                "Kazakh_90_CS_AS_WS",
                new CollationLookup.CollationInfo(1087, 65536)
            },
            {
                "Kazakh_90_CS_AS_KS",
                new CollationLookup.CollationInfo(1087, 131072)
            },
            {
                "Kazakh_90_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(1087, 0)
            },
            {
                "Korean_90_CI_AI",
                new CollationLookup.CollationInfo(1042, 196611)
            },
            {
                "Korean_90_CI_AI_WS",
                new CollationLookup.CollationInfo(1042, 65539)
            },
            {
                "Korean_90_CI_AI_KS",
                new CollationLookup.CollationInfo(1042, 131075)
            },
            {
                "Korean_90_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(1042, 3)
            },
            {
                "Korean_90_CI_AS",
                new CollationLookup.CollationInfo(1042, 196609)
            },
            {
                "Korean_90_CI_AS_WS",
                new CollationLookup.CollationInfo(1042, 65537)
            },
            {
                "Korean_90_CI_AS_KS",
                new CollationLookup.CollationInfo(1042, 131073)
            },
            {
                "Korean_90_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(1042, 1)
            },
            {
                "Korean_90_CS_AI",
                new CollationLookup.CollationInfo(1042, 196610)
            },
            {
                "Korean_90_CS_AI_WS",
                new CollationLookup.CollationInfo(1042, 65538)
            },
            {
                "Korean_90_CS_AI_KS",
                new CollationLookup.CollationInfo(1042, 131074)
            },
            {
                "Korean_90_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(1042, 2)
            },
            {
                "Korean_90_CS_AS",
                new CollationLookup.CollationInfo(1042, 196608)
            },
            {
                "Korean_90_CS_AS_WS",
                new CollationLookup.CollationInfo(1042, 65536)
            },
            {
                "Korean_90_CS_AS_KS",
                new CollationLookup.CollationInfo(1042, 131072)
            },
            {
                "Korean_90_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(1042, 0)
            },
            {
                "Korean_Wansung_CI_AI",
                new CollationLookup.CollationInfo(1042, 196611)
            },
            {
                "Korean_Wansung_CI_AI_WS",
                new CollationLookup.CollationInfo(1042, 65539)
            },
            {
                "Korean_Wansung_CI_AI_KS",
                new CollationLookup.CollationInfo(1042, 131075)
            },
            {
                "Korean_Wansung_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(1042, 3)
            },
            {
                "Korean_Wansung_CI_AS",
                new CollationLookup.CollationInfo(1042, 196609)
            },
            {
                "Korean_Wansung_CI_AS_WS",
                new CollationLookup.CollationInfo(1042, 65537)
            },
            {
                "Korean_Wansung_CI_AS_KS",
                new CollationLookup.CollationInfo(1042, 131073)
            },
            {
                "Korean_Wansung_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(1042, 1)
            },
            {
                "Korean_Wansung_CS_AI",
                new CollationLookup.CollationInfo(1042, 196610)
            },
            {
                "Korean_Wansung_CS_AI_WS",
                new CollationLookup.CollationInfo(1042, 65538)
            },
            {
                "Korean_Wansung_CS_AI_KS",
                new CollationLookup.CollationInfo(1042, 131074)
            },
            {
                "Korean_Wansung_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(1042, 2)
            },
            {
                "Korean_Wansung_CS_AS",
                new CollationLookup.CollationInfo(1042, 196608)
            },
            {
                "Korean_Wansung_CS_AS_WS",
                new CollationLookup.CollationInfo(1042, 65536)
            },
            {
                "Korean_Wansung_CS_AS_KS",
                new CollationLookup.CollationInfo(1042, 131072)
            },
            {
                "Korean_Wansung_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(1042, 0)
            },
            {
                "Latin1_General_CI_AI",
                new CollationLookup.CollationInfo(1033, 196611)
            },
            {
                "Latin1_General_CI_AI_WS",
                new CollationLookup.CollationInfo(1033, 65539)
            },
            {
                "Latin1_General_CI_AI_KS",
                new CollationLookup.CollationInfo(1033, 131075)
            },
            {
                "Latin1_General_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(1033, 3)
            },
            {
                "Latin1_General_CI_AS",
                new CollationLookup.CollationInfo(1033, 196609)
            },
            {
                "Latin1_General_CI_AS_WS",
                new CollationLookup.CollationInfo(1033, 65537)
            },
            {
                "Latin1_General_CI_AS_KS",
                new CollationLookup.CollationInfo(1033, 131073)
            },
            {
                "Latin1_General_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(1033, 1)
            },
            {
                "Latin1_General_CS_AI",
                new CollationLookup.CollationInfo(1033, 196610)
            },
            {
                "Latin1_General_CS_AI_WS",
                new CollationLookup.CollationInfo(1033, 65538)
            },
            {
                "Latin1_General_CS_AI_KS",
                new CollationLookup.CollationInfo(1033, 131074)
            },
            {
                "Latin1_General_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(1033, 2)
            },
            {
                "Latin1_General_CS_AS",
                new CollationLookup.CollationInfo(1033, 196608)
            },
            {
                "Latin1_General_CS_AS_WS",
                new CollationLookup.CollationInfo(1033, 65536)
            },
            {
                "Latin1_General_CS_AS_KS",
                new CollationLookup.CollationInfo(1033, 131072)
            },
            {
                "Latin1_General_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(1033, 0)
            },
            {
                "Latvian_CI_AI",
                new CollationLookup.CollationInfo(1062, 196611)
            },
            {
                "Latvian_CI_AI_WS",
                new CollationLookup.CollationInfo(1062, 65539)
            },
            {
                "Latvian_CI_AI_KS",
                new CollationLookup.CollationInfo(1062, 131075)
            },
            {
                "Latvian_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(1062, 3)
            },
            {
                "Latvian_CI_AS",
                new CollationLookup.CollationInfo(1062, 196609)
            },
            {
                "Latvian_CI_AS_WS",
                new CollationLookup.CollationInfo(1062, 65537)
            },
            {
                "Latvian_CI_AS_KS",
                new CollationLookup.CollationInfo(1062, 131073)
            },
            {
                "Latvian_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(1062, 1)
            },
            {
                "Latvian_CS_AI",
                new CollationLookup.CollationInfo(1062, 196610)
            },
            {
                "Latvian_CS_AI_WS",
                new CollationLookup.CollationInfo(1062, 65538)
            },
            {
                "Latvian_CS_AI_KS",
                new CollationLookup.CollationInfo(1062, 131074)
            },
            {
                "Latvian_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(1062, 2)
            },
            {
                "Latvian_CS_AS",
                new CollationLookup.CollationInfo(1062, 196608)
            },
            {
                "Latvian_CS_AS_WS",
                new CollationLookup.CollationInfo(1062, 65536)
            },
            {
                "Latvian_CS_AS_KS",
                new CollationLookup.CollationInfo(1062, 131072)
            },
            {
                "Latvian_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(1062, 0)
            },
            {
                "Lithuanian_CI_AI",
                new CollationLookup.CollationInfo(1063, 196611)
            },
            {
                "Lithuanian_CI_AI_WS",
                new CollationLookup.CollationInfo(1063, 65539)
            },
            {
                "Lithuanian_CI_AI_KS",
                new CollationLookup.CollationInfo(1063, 131075)
            },
            {
                "Lithuanian_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(1063, 3)
            },
            {
                "Lithuanian_CI_AS",
                new CollationLookup.CollationInfo(1063, 196609)
            },
            {
                "Lithuanian_CI_AS_WS",
                new CollationLookup.CollationInfo(1063, 65537)
            },
            {
                "Lithuanian_CI_AS_KS",
                new CollationLookup.CollationInfo(1063, 131073)
            },
            {
                "Lithuanian_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(1063, 1)
            },
            {
                "Lithuanian_CS_AI",
                new CollationLookup.CollationInfo(1063, 196610)
            },
            {
                "Lithuanian_CS_AI_WS",
                new CollationLookup.CollationInfo(1063, 65538)
            },
            {
                "Lithuanian_CS_AI_KS",
                new CollationLookup.CollationInfo(1063, 131074)
            },
            {
                "Lithuanian_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(1063, 2)
            },
            {
                "Lithuanian_CS_AS",
                new CollationLookup.CollationInfo(1063, 196608)
            },
            {
                "Lithuanian_CS_AS_WS",
                new CollationLookup.CollationInfo(1063, 65536)
            },
            {
                "Lithuanian_CS_AS_KS",
                new CollationLookup.CollationInfo(1063, 131072)
            },
            {
                "Lithuanian_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(1063, 0)
            },
            {
                "Macedonian_FYROM_90_CI_AI",
                new CollationLookup.CollationInfo(1071, 196611)
            },
            {
                "Macedonian_FYROM_90_CI_AI_WS",
                new CollationLookup.CollationInfo(1071, 65539)
            },
            {
                "Macedonian_FYROM_90_CI_AI_KS",
                new CollationLookup.CollationInfo(1071, 131075)
            },
            {
                "Macedonian_FYROM_90_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(1071, 3)
            },
            {
                "Macedonian_FYROM_90_CI_AS",
                new CollationLookup.CollationInfo(1071, 196609)
            },
            {
                "Macedonian_FYROM_90_CI_AS_WS",
                new CollationLookup.CollationInfo(1071, 65537)
            },
            {
                "Macedonian_FYROM_90_CI_AS_KS",
                new CollationLookup.CollationInfo(1071, 131073)
            },
            {
                "Macedonian_FYROM_90_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(1071, 1)
            },
            {
                "Macedonian_FYROM_90_CS_AI",
                new CollationLookup.CollationInfo(1071, 196610)
            },
            {
                "Macedonian_FYROM_90_CS_AI_WS",
                new CollationLookup.CollationInfo(1071, 65538)
            },
            {
                "Macedonian_FYROM_90_CS_AI_KS",
                new CollationLookup.CollationInfo(1071, 131074)
            },
            {
                "Macedonian_FYROM_90_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(1071, 2)
            },
            {
                "Macedonian_FYROM_90_CS_AS",
                new CollationLookup.CollationInfo(1071, 196608)
            },
            {
                "Macedonian_FYROM_90_CS_AS_WS",
                new CollationLookup.CollationInfo(1071, 65536)
            },
            {
                "Macedonian_FYROM_90_CS_AS_KS",
                new CollationLookup.CollationInfo(1071, 131072)
            },
            {
                "Macedonian_FYROM_90_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(1071, 0)
            },
            {
                "Modern_Spanish_CI_AI",
                new CollationLookup.CollationInfo(3082, 196611)
            },
            {
                "Modern_Spanish_CI_AI_WS",
                new CollationLookup.CollationInfo(3082, 65539)
            },
            {
                "Modern_Spanish_CI_AI_KS",
                new CollationLookup.CollationInfo(3082, 131075)
            },
            {
                "Modern_Spanish_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(3082, 3)
            },
            {
                "Modern_Spanish_CI_AS",
                new CollationLookup.CollationInfo(3082, 196609)
            },
            {
                "Modern_Spanish_CI_AS_WS",
                new CollationLookup.CollationInfo(3082, 65537)
            },
            {
                "Modern_Spanish_CI_AS_KS",
                new CollationLookup.CollationInfo(3082, 131073)
            },
            {
                "Modern_Spanish_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(3082, 1)
            },
            {
                "Modern_Spanish_CS_AI",
                new CollationLookup.CollationInfo(3082, 196610)
            },
            {
                "Modern_Spanish_CS_AI_WS",
                new CollationLookup.CollationInfo(3082, 65538)
            },
            {
                "Modern_Spanish_CS_AI_KS",
                new CollationLookup.CollationInfo(3082, 131074)
            },
            {
                "Modern_Spanish_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(3082, 2)
            },
            {
                "Modern_Spanish_CS_AS",
                new CollationLookup.CollationInfo(3082, 196608)
            },
            {
                "Modern_Spanish_CS_AS_WS",
                new CollationLookup.CollationInfo(3082, 65536)
            },
            {
                "Modern_Spanish_CS_AS_KS",
                new CollationLookup.CollationInfo(3082, 131072)
            },
            {
                "Modern_Spanish_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(3082, 0)
            },
            {
                "Polish_CI_AI",
                new CollationLookup.CollationInfo(1045, 196611)
            },
            {
                "Polish_CI_AI_WS",
                new CollationLookup.CollationInfo(1045, 65539)
            },
            {
                "Polish_CI_AI_KS",
                new CollationLookup.CollationInfo(1045, 131075)
            },
            {
                "Polish_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(1045, 3)
            },
            {
                "Polish_CI_AS",
                new CollationLookup.CollationInfo(1045, 196609)
            },
            {
                "Polish_CI_AS_WS",
                new CollationLookup.CollationInfo(1045, 65537)
            },
            {
                "Polish_CI_AS_KS",
                new CollationLookup.CollationInfo(1045, 131073)
            },
            {
                "Polish_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(1045, 1)
            },
            {
                "Polish_CS_AI",
                new CollationLookup.CollationInfo(1045, 196610)
            },
            {
                "Polish_CS_AI_WS",
                new CollationLookup.CollationInfo(1045, 65538)
            },
            {
                "Polish_CS_AI_KS",
                new CollationLookup.CollationInfo(1045, 131074)
            },
            {
                "Polish_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(1045, 2)
            },
            {
                "Polish_CS_AS",
                new CollationLookup.CollationInfo(1045, 196608)
            },
            {
                "Polish_CS_AS_WS",
                new CollationLookup.CollationInfo(1045, 65536)
            },
            {
                "Polish_CS_AS_KS",
                new CollationLookup.CollationInfo(1045, 131072)
            },
            {
                "Polish_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(1045, 0)
            },
            {
                "Romanian_CI_AI",
                new CollationLookup.CollationInfo(1048, 196611)
            },
            {
                "Romanian_CI_AI_WS",
                new CollationLookup.CollationInfo(1048, 65539)
            },
            {
                "Romanian_CI_AI_KS",
                new CollationLookup.CollationInfo(1048, 131075)
            },
            {
                "Romanian_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(1048, 3)
            },
            {
                "Romanian_CI_AS",
                new CollationLookup.CollationInfo(1048, 196609)
            },
            {
                "Romanian_CI_AS_WS",
                new CollationLookup.CollationInfo(1048, 65537)
            },
            {
                "Romanian_CI_AS_KS",
                new CollationLookup.CollationInfo(1048, 131073)
            },
            {
                "Romanian_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(1048, 1)
            },
            {
                "Romanian_CS_AI",
                new CollationLookup.CollationInfo(1048, 196610)
            },
            {
                "Romanian_CS_AI_WS",
                new CollationLookup.CollationInfo(1048, 65538)
            },
            {
                "Romanian_CS_AI_KS",
                new CollationLookup.CollationInfo(1048, 131074)
            },
            {
                "Romanian_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(1048, 2)
            },
            {
                "Romanian_CS_AS",
                new CollationLookup.CollationInfo(1048, 196608)
            },
            {
                "Romanian_CS_AS_WS",
                new CollationLookup.CollationInfo(1048, 65536)
            },
            {
                "Romanian_CS_AS_KS",
                new CollationLookup.CollationInfo(1048, 131072)
            },
            {
                "Romanian_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(1048, 0)
            },
            {
                "Slovak_CI_AI",
                new CollationLookup.CollationInfo(1051, 196611)
            },
            {
                "Slovak_CI_AI_WS",
                new CollationLookup.CollationInfo(1051, 65539)
            },
            {
                "Slovak_CI_AI_KS",
                new CollationLookup.CollationInfo(1051, 131075)
            },
            {
                "Slovak_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(1051, 3)
            },
            {
                "Slovak_CI_AS",
                new CollationLookup.CollationInfo(1051, 196609)
            },
            {
                "Slovak_CI_AS_WS",
                new CollationLookup.CollationInfo(1051, 65537)
            },
            {
                "Slovak_CI_AS_KS",
                new CollationLookup.CollationInfo(1051, 131073)
            },
            {
                "Slovak_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(1051, 1)
            },
            {
                "Slovak_CS_AI",
                new CollationLookup.CollationInfo(1051, 196610)
            },
            {
                "Slovak_CS_AI_WS",
                new CollationLookup.CollationInfo(1051, 65538)
            },
            {
                "Slovak_CS_AI_KS",
                new CollationLookup.CollationInfo(1051, 131074)
            },
            {
                "Slovak_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(1051, 2)
            },
            {
                "Slovak_CS_AS",
                new CollationLookup.CollationInfo(1051, 196608)
            },
            {
                "Slovak_CS_AS_WS",
                new CollationLookup.CollationInfo(1051, 65536)
            },
            {
                "Slovak_CS_AS_KS",
                new CollationLookup.CollationInfo(1051, 131072)
            },
            {
                "Slovak_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(1051, 0)
            },
            {
                "Slovenian_CI_AI",
                new CollationLookup.CollationInfo(1060, 196611)
            },
            {
                "Slovenian_CI_AI_WS",
                new CollationLookup.CollationInfo(1060, 65539)
            },
            {
                "Slovenian_CI_AI_KS",
                new CollationLookup.CollationInfo(1060, 131075)
            },
            {
                "Slovenian_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(1060, 3)
            },
            {
                "Slovenian_CI_AS",
                new CollationLookup.CollationInfo(1060, 196609)
            },
            {
                "Slovenian_CI_AS_WS",
                new CollationLookup.CollationInfo(1060, 65537)
            },
            {
                "Slovenian_CI_AS_KS",
                new CollationLookup.CollationInfo(1060, 131073)
            },
            {
                "Slovenian_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(1060, 1)
            },
            {
                "Slovenian_CS_AI",
                new CollationLookup.CollationInfo(1060, 196610)
            },
            {
                "Slovenian_CS_AI_WS",
                new CollationLookup.CollationInfo(1060, 65538)
            },
            {
                "Slovenian_CS_AI_KS",
                new CollationLookup.CollationInfo(1060, 131074)
            },
            {
                "Slovenian_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(1060, 2)
            },
            {
                "Slovenian_CS_AS",
                new CollationLookup.CollationInfo(1060, 196608)
            },
            {
                "Slovenian_CS_AS_WS",
                new CollationLookup.CollationInfo(1060, 65536)
            },
            {
                "Slovenian_CS_AS_KS",
                new CollationLookup.CollationInfo(1060, 131072)
            },
            {
                "Slovenian_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(1060, 0)
            },
            {
                "Syriac_90_CI_AI",
                new CollationLookup.CollationInfo(1114, 196611)
            },
            {
                "Syriac_90_CI_AI_WS",
                new CollationLookup.CollationInfo(1114, 65539)
            },
            {
                "Syriac_90_CI_AI_KS",
                new CollationLookup.CollationInfo(1114, 131075)
            },
            {
                "Syriac_90_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(1114, 3)
            },
            {
                "Syriac_90_CI_AS",
                new CollationLookup.CollationInfo(1114, 196609)
            },
            {
                "Syriac_90_CI_AS_WS",
                new CollationLookup.CollationInfo(1114, 65537)
            },
            {
                "Syriac_90_CI_AS_KS",
                new CollationLookup.CollationInfo(1114, 131073)
            },
            {
                "Syriac_90_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(1114, 1)
            },
            {
                "Syriac_90_CS_AI",
                new CollationLookup.CollationInfo(1114, 196610)
            },
            {
                "Syriac_90_CS_AI_WS",
                new CollationLookup.CollationInfo(1114, 65538)
            },
            {
                "Syriac_90_CS_AI_KS",
                new CollationLookup.CollationInfo(1114, 131074)
            },
            {
                "Syriac_90_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(1114, 2)
            },
            {
                "Syriac_90_CS_AS",
                new CollationLookup.CollationInfo(1114, 196608)
            },
            {
                "Syriac_90_CS_AS_WS",
                new CollationLookup.CollationInfo(1114, 65536)
            },
            {
                "Syriac_90_CS_AS_KS",
                new CollationLookup.CollationInfo(1114, 131072)
            },
            {
                "Syriac_90_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(1114, 0)
            },
            {
                "Tatar_90_CI_AI",
                new CollationLookup.CollationInfo(1092, 196611)
            },
            {
                "Tatar_90_CI_AI_WS",
                new CollationLookup.CollationInfo(1092, 65539)
            },
            {
                "Tatar_90_CI_AI_KS",
                new CollationLookup.CollationInfo(1092, 131075)
            },
            {
                "Tatar_90_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(1092, 3)
            },
            {
                "Tatar_90_CI_AS",
                new CollationLookup.CollationInfo(1092, 196609)
            },
            {
                "Tatar_90_CI_AS_WS",
                new CollationLookup.CollationInfo(1092, 65537)
            },
            {
                "Tatar_90_CI_AS_KS",
                new CollationLookup.CollationInfo(1092, 131073)
            },
            {
                "Tatar_90_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(1092, 1)
            },
            {
                "Tatar_90_CS_AI",
                new CollationLookup.CollationInfo(1092, 196610)
            },
            {
                "Tatar_90_CS_AI_WS",
                new CollationLookup.CollationInfo(1092, 65538)
            },
            {
                "Tatar_90_CS_AI_KS",
                new CollationLookup.CollationInfo(1092, 131074)
            },
            {
                "Tatar_90_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(1092, 2)
            },
            {
                "Tatar_90_CS_AS",
                new CollationLookup.CollationInfo(1092, 196608)
            },
            {
                "Tatar_90_CS_AS_WS",
                new CollationLookup.CollationInfo(1092, 65536)
            },
            {
                "Tatar_90_CS_AS_KS",
                new CollationLookup.CollationInfo(1092, 131072)
            },
            {
                "Tatar_90_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(1092, 0)
            },
            {
                "Thai_CI_AI",
                new CollationLookup.CollationInfo(1054, 196611)
            },
            {
                "Thai_CI_AI_WS",
                new CollationLookup.CollationInfo(1054, 65539)
            },
            {
                "Thai_CI_AI_KS",
                new CollationLookup.CollationInfo(1054, 131075)
            },
            {
                "Thai_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(1054, 3)
            },
            {
                "Thai_CI_AS",
                new CollationLookup.CollationInfo(1054, 196609)
            },
            {
                "Thai_CI_AS_WS",
                new CollationLookup.CollationInfo(1054, 65537)
            },
            {
                "Thai_CI_AS_KS",
                new CollationLookup.CollationInfo(1054, 131073)
            },
            {
                "Thai_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(1054, 1)
            },
            {
                "Thai_CS_AI",
                new CollationLookup.CollationInfo(1054, 196610)
            },
            {
                "Thai_CS_AI_WS",
                new CollationLookup.CollationInfo(1054, 65538)
            },
            {
                "Thai_CS_AI_KS",
                new CollationLookup.CollationInfo(1054, 131074)
            },
            {
                "Thai_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(1054, 2)
            },
            {
                "Thai_CS_AS",
                new CollationLookup.CollationInfo(1054, 196608)
            },
            {
                "Thai_CS_AS_WS",
                new CollationLookup.CollationInfo(1054, 65536)
            },
            {
                "Thai_CS_AS_KS",
                new CollationLookup.CollationInfo(1054, 131072)
            },
            {
                "Thai_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(1054, 0)
            },
            {
                "Traditional_Spanish_CI_AI",
                new CollationLookup.CollationInfo(1034, 196611)
            },
            {
                "Traditional_Spanish_CI_AI_WS",
                new CollationLookup.CollationInfo(1034, 65539)
            },
            {
                "Traditional_Spanish_CI_AI_KS",
                new CollationLookup.CollationInfo(1034, 131075)
            },
            {
                "Traditional_Spanish_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(1034, 3)
            },
            {
                "Traditional_Spanish_CI_AS",
                new CollationLookup.CollationInfo(1034, 196609)
            },
            {
                "Traditional_Spanish_CI_AS_WS",
                new CollationLookup.CollationInfo(1034, 65537)
            },
            {
                "Traditional_Spanish_CI_AS_KS",
                new CollationLookup.CollationInfo(1034, 131073)
            },
            {
                "Traditional_Spanish_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(1034, 1)
            },
            {
                "Traditional_Spanish_CS_AI",
                new CollationLookup.CollationInfo(1034, 196610)
            },
            {
                "Traditional_Spanish_CS_AI_WS",
                new CollationLookup.CollationInfo(1034, 65538)
            },
            {
                "Traditional_Spanish_CS_AI_KS",
                new CollationLookup.CollationInfo(1034, 131074)
            },
            {
                "Traditional_Spanish_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(1034, 2)
            },
            {
                "Traditional_Spanish_CS_AS",
                new CollationLookup.CollationInfo(1034, 196608)
            },
            {
                "Traditional_Spanish_CS_AS_WS",
                new CollationLookup.CollationInfo(1034, 65536)
            },
            {
                "Traditional_Spanish_CS_AS_KS",
                new CollationLookup.CollationInfo(1034, 131072)
            },
            {
                "Traditional_Spanish_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(1034, 0)
            },
            {
                "Turkish_CI_AI",
                new CollationLookup.CollationInfo(1055, 196611)
            },
            {
                "Turkish_CI_AI_WS",
                new CollationLookup.CollationInfo(1055, 65539)
            },
            {
                "Turkish_CI_AI_KS",
                new CollationLookup.CollationInfo(1055, 131075)
            },
            {
                "Turkish_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(1055, 3)
            },
            {
                "Turkish_CI_AS",
                new CollationLookup.CollationInfo(1055, 196609)
            },
            {
                "Turkish_CI_AS_WS",
                new CollationLookup.CollationInfo(1055, 65537)
            },
            {
                "Turkish_CI_AS_KS",
                new CollationLookup.CollationInfo(1055, 131073)
            },
            {
                "Turkish_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(1055, 1)
            },
            {
                "Turkish_CS_AI",
                new CollationLookup.CollationInfo(1055, 196610)
            },
            {
                "Turkish_CS_AI_WS",
                new CollationLookup.CollationInfo(1055, 65538)
            },
            {
                "Turkish_CS_AI_KS",
                new CollationLookup.CollationInfo(1055, 131074)
            },
            {
                "Turkish_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(1055, 2)
            },
            {
                "Turkish_CS_AS",
                new CollationLookup.CollationInfo(1055, 196608)
            },
            {
                "Turkish_CS_AS_WS",
                new CollationLookup.CollationInfo(1055, 65536)
            },
            {
                "Turkish_CS_AS_KS",
                new CollationLookup.CollationInfo(1055, 131072)
            },
            {
                "Turkish_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(1055, 0)
            },
            {
                "Ukrainian_CI_AI",
                new CollationLookup.CollationInfo(1058, 196611)
            },
            {
                "Ukrainian_CI_AI_WS",
                new CollationLookup.CollationInfo(1058, 65539)
            },
            {
                "Ukrainian_CI_AI_KS",
                new CollationLookup.CollationInfo(1058, 131075)
            },
            {
                "Ukrainian_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(1058, 3)
            },
            {
                "Ukrainian_CI_AS",
                new CollationLookup.CollationInfo(1058, 196609)
            },
            {
                "Ukrainian_CI_AS_WS",
                new CollationLookup.CollationInfo(1058, 65537)
            },
            {
                "Ukrainian_CI_AS_KS",
                new CollationLookup.CollationInfo(1058, 131073)
            },
            {
                "Ukrainian_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(1058, 1)
            },
            {
                "Ukrainian_CS_AI",
                new CollationLookup.CollationInfo(1058, 196610)
            },
            {
                "Ukrainian_CS_AI_WS",
                new CollationLookup.CollationInfo(1058, 65538)
            },
            {
                "Ukrainian_CS_AI_KS",
                new CollationLookup.CollationInfo(1058, 131074)
            },
            {
                "Ukrainian_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(1058, 2)
            },
            {
                "Ukrainian_CS_AS",
                new CollationLookup.CollationInfo(1058, 196608)
            },
            {
                "Ukrainian_CS_AS_WS",
                new CollationLookup.CollationInfo(1058, 65536)
            },
            {
                "Ukrainian_CS_AS_KS",
                new CollationLookup.CollationInfo(1058, 131072)
            },
            {
                "Ukrainian_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(1058, 0)
            },
            {
                "Uzbek_Latin_90_CI_AI",
                new CollationLookup.CollationInfo(1091, 196611)
            },
            {
                "Uzbek_Latin_90_CI_AI_WS",
                new CollationLookup.CollationInfo(1091, 65539)
            },
            {
                "Uzbek_Latin_90_CI_AI_KS",
                new CollationLookup.CollationInfo(1091, 131075)
            },
            {
                "Uzbek_Latin_90_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(1091, 3)
            },
            {
                "Uzbek_Latin_90_CI_AS",
                new CollationLookup.CollationInfo(1091, 196609)
            },
            {
                "Uzbek_Latin_90_CI_AS_WS",
                new CollationLookup.CollationInfo(1091, 65537)
            },
            {
                "Uzbek_Latin_90_CI_AS_KS",
                new CollationLookup.CollationInfo(1091, 131073)
            },
            {
                "Uzbek_Latin_90_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(1091, 1)
            },
            {
                "Uzbek_Latin_90_CS_AI",
                new CollationLookup.CollationInfo(1091, 196610)
            },
            {
                "Uzbek_Latin_90_CS_AI_WS",
                new CollationLookup.CollationInfo(1091, 65538)
            },
            {
                "Uzbek_Latin_90_CS_AI_KS",
                new CollationLookup.CollationInfo(1091, 131074)
            },
            {
                "Uzbek_Latin_90_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(1091, 2)
            },
            {
                "Uzbek_Latin_90_CS_AS",
                new CollationLookup.CollationInfo(1091, 196608)
            },
            {
                "Uzbek_Latin_90_CS_AS_WS",
                new CollationLookup.CollationInfo(1091, 65536)
            },
            {
                "Uzbek_Latin_90_CS_AS_KS",
                new CollationLookup.CollationInfo(1091, 131072)
            },
            {
                "Uzbek_Latin_90_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(1091, 0)
            },
            {
                "Vietnamese_CI_AI",
                new CollationLookup.CollationInfo(1066, 196611)
            },
            {
                "Vietnamese_CI_AI_WS",
                new CollationLookup.CollationInfo(1066, 65539)
            },
            {
                "Vietnamese_CI_AI_KS",
                new CollationLookup.CollationInfo(1066, 131075)
            },
            {
                "Vietnamese_CI_AI_KS_WS",
                new CollationLookup.CollationInfo(1066, 3)
            },
            {
                "Vietnamese_CI_AS",
                new CollationLookup.CollationInfo(1066, 196609)
            },
            {
                "Vietnamese_CI_AS_WS",
                new CollationLookup.CollationInfo(1066, 65537)
            },
            {
                "Vietnamese_CI_AS_KS",
                new CollationLookup.CollationInfo(1066, 131073)
            },
            {
                "Vietnamese_CI_AS_KS_WS",
                new CollationLookup.CollationInfo(1066, 1)
            },
            {
                "Vietnamese_CS_AI",
                new CollationLookup.CollationInfo(1066, 196610)
            },
            {
                "Vietnamese_CS_AI_WS",
                new CollationLookup.CollationInfo(1066, 65538)
            },
            {
                "Vietnamese_CS_AI_KS",
                new CollationLookup.CollationInfo(1066, 131074)
            },
            {
                "Vietnamese_CS_AI_KS_WS",
                new CollationLookup.CollationInfo(1066, 2)
            },
            {
                "Vietnamese_CS_AS",
                new CollationLookup.CollationInfo(1066, 196608)
            },
            {
                "Vietnamese_CS_AS_WS",
                new CollationLookup.CollationInfo(1066, 65536)
            },
            {
                "Vietnamese_CS_AS_KS",
                new CollationLookup.CollationInfo(1066, 131072)
            },
            {
                "Vietnamese_CS_AS_KS_WS",
                new CollationLookup.CollationInfo(1066, 0)
            }
        };
    }

    /// <summary>
    /// Builds the table of binary collations. Every entry stores option 0, so only the LCID is
    /// used; CompareStrings passes it to BinCollationComparer or Bin2CollationComparer instead of
    /// using CompareInfo. Names ending in BIN and BIN2 are listed in pairs, and the suffix alone
    /// decides which comparer type is built.
    /// Keys are case-sensitive, and a duplicate key throws during type initialization.
    /// </summary>
    private static System.Collections.Generic.Dictionary<string, CollationLookup.CollationInfo> CreateBinaryCollations()
    {
        // Capacity 108 equals the number of entries listed, so building this table needs no
        // resize. Only the Georgian_Modern_Sort_ spelling with a capital S has binary entries. The
        // two SQL_ code-page names share LCID 1033 with Latin1_General_BIN. As a result,
        // SQL_Latin1_General_CP437_BIN builds its comparers with exactly the same arguments as
        // Latin1_General_BIN, and likewise for the BIN2 forms.
        return new System.Collections.Generic.Dictionary<string, CollationLookup.CollationInfo>(108)
        {
            {
                "Albanian_BIN",
                new CollationLookup.CollationInfo(1052, 0)
            },
            {
                "Albanian_BIN2",
                new CollationLookup.CollationInfo(1052, 0)
            },
            {
                "Arabic_BIN",
                new CollationLookup.CollationInfo(1025, 0)
            },
            {
                "Arabic_BIN2",
                new CollationLookup.CollationInfo(1025, 0)
            },
            {
                "Azeri_Cyrillic_90_BIN",
                new CollationLookup.CollationInfo(2092, 0)
            },
            {
                "Azeri_Cyrillic_90_BIN2",
                new CollationLookup.CollationInfo(2092, 0)
            },
            {
                "Azeri_Latin_90_BIN",
                new CollationLookup.CollationInfo(1068, 0)
            },
            {
                "Azeri_Latin_90_BIN2",
                new CollationLookup.CollationInfo(1068, 0)
            },
            {
                "Chinese_Hong_Kong_Stroke_90_BIN",
                new CollationLookup.CollationInfo(3076, 0)
            },
            {
                "Chinese_Hong_Kong_Stroke_90_BIN2",
                new CollationLookup.CollationInfo(3076, 0)
            },
            {
                "Chinese_PRC_BIN",
                new CollationLookup.CollationInfo(2052, 0)
            },
            {
                "Chinese_PRC_BIN2",
                new CollationLookup.CollationInfo(2052, 0)
            },
            {
                "Chinese_PRC_90_BIN",
                new CollationLookup.CollationInfo(2052, 0)
            },
            {
                "Chinese_PRC_90_BIN2",
                new CollationLookup.CollationInfo(2052, 0)
            },
            {
                "Chinese_PRC_Stroke_BIN",
                new CollationLookup.CollationInfo(133124, 0)
            },
            {
                "Chinese_PRC_Stroke_BIN2",
                new CollationLookup.CollationInfo(133124, 0)
            },
            {
                "Chinese_PRC_Stroke_90_BIN",
                new CollationLookup.CollationInfo(133124, 0)
            },
            {
                "Chinese_PRC_Stroke_90_BIN2",
                new CollationLookup.CollationInfo(133124, 0)
            },
            {
                "Chinese_Taiwan_Bopomofo_BIN",
                new CollationLookup.CollationInfo(197636, 0)
            },
            {
                "Chinese_Taiwan_Bopomofo_BIN2",
                new CollationLookup.CollationInfo(197636, 0)
            },
            {
                "Chinese_Taiwan_Bopomofo_90_BIN",
                new CollationLookup.CollationInfo(197636, 0)
            },
            {
                "Chinese_Taiwan_Bopomofo_90_BIN2",
                new CollationLookup.CollationInfo(197636, 0)
            },
            {
                "Chinese_Taiwan_Stroke_BIN",
                new CollationLookup.CollationInfo(1028, 0)
            },
            {
                "Chinese_Taiwan_Stroke_BIN2",
                new CollationLookup.CollationInfo(1028, 0)
            },
            {
                "Chinese_Taiwan_Stroke_90_BIN",
                new CollationLookup.CollationInfo(1028, 0)
            },
            {
                "Chinese_Taiwan_Stroke_90_BIN2",
                new CollationLookup.CollationInfo(1028, 0)
            },
            {
                "Croatian_BIN",
                new CollationLookup.CollationInfo(1050, 0)
            },
            {
                "Croatian_BIN2",
                new CollationLookup.CollationInfo(1050, 0)
            },
            {
                "Cyrillic_General_BIN",
                new CollationLookup.CollationInfo(1049, 0)
            },
            {
                "Cyrillic_General_BIN2",
                new CollationLookup.CollationInfo(1049, 0)
            },
            {
                "Czech_BIN",
                new CollationLookup.CollationInfo(1029, 0)
            },
            {
                "Czech_BIN2",
                new CollationLookup.CollationInfo(1029, 0)
            },
            {
                "Danish_Norwegian_BIN",
                new CollationLookup.CollationInfo(1030, 0)
            },
            {
                "Danish_Norwegian_BIN2",
                new CollationLookup.CollationInfo(1030, 0)
            },
            {
                "Divehi_90_BIN",
                new CollationLookup.CollationInfo(1125, 0)
            },
            {
                "Divehi_90_BIN2",
                new CollationLookup.CollationInfo(1125, 0)
            },
            {
                "Estonian_BIN",
                new CollationLookup.CollationInfo(1061, 0)
            },
            {
                "Estonian_BIN2",
                new CollationLookup.CollationInfo(1061, 0)
            },
            {
                "Finnish_Swedish_BIN",
                new CollationLookup.CollationInfo(1035, 0)
            },
            {
                "Finnish_Swedish_BIN2",
                new CollationLookup.CollationInfo(1035, 0)
            },
            {
                "French_BIN",
                new CollationLookup.CollationInfo(1036, 0)
            },
            {
                "French_BIN2",
                new CollationLookup.CollationInfo(1036, 0)
            },
            {
                "Georgian_Modern_Sort_BIN",
                new CollationLookup.CollationInfo(66615, 0)
            },
            {
                "Georgian_Modern_Sort_BIN2",
                new CollationLookup.CollationInfo(66615, 0)
            },
            {
                "German_PhoneBook_BIN",
                new CollationLookup.CollationInfo(66567, 0)
            },
            {
                "German_PhoneBook_BIN2",
                new CollationLookup.CollationInfo(66567, 0)
            },
            {
                "Greek_BIN",
                new CollationLookup.CollationInfo(1032, 0)
            },
            {
                "Greek_BIN2",
                new CollationLookup.CollationInfo(1032, 0)
            },
            {
                "Hebrew_BIN",
                new CollationLookup.CollationInfo(1037, 0)
            },
            {
                "Hebrew_BIN2",
                new CollationLookup.CollationInfo(1037, 0)
            },
            {
                "Hungarian_BIN",
                new CollationLookup.CollationInfo(1038, 0)
            },
            {
                "Hungarian_BIN2",
                new CollationLookup.CollationInfo(1038, 0)
            },
            {
                "Hungarian_Technical_BIN",
                new CollationLookup.CollationInfo(66574, 0)
            },
            {
                "Hungarian_Technical_BIN2",
                new CollationLookup.CollationInfo(66574, 0)
            },
            {
                "Icelandic_BIN",
                new CollationLookup.CollationInfo(1039, 0)
            },
            {
                "Icelandic_BIN2",
                new CollationLookup.CollationInfo(1039, 0)
            },
            {
                "Indic_General_90_BIN",
                new CollationLookup.CollationInfo(1081, 0)
            },
            {
                "Indic_General_90_BIN2",
                new CollationLookup.CollationInfo(1081, 0)
            },
            {
                "Japanese_BIN",
                new CollationLookup.CollationInfo(1041, 0)
            },
            {
                "Japanese_BIN2",
                new CollationLookup.CollationInfo(1041, 0)
            },
            {
                "Japanese_90_BIN",
                new CollationLookup.CollationInfo(1041, 0)
            },
            {
                "Japanese_90_BIN2",
                new CollationLookup.CollationInfo(1041, 0)
            },
            {
                "Japanese_Unicode_BIN",
                new CollationLookup.CollationInfo(66577, 0)
            },
            {
                "Japanese_Unicode_BIN2",
                new CollationLookup.CollationInfo(66577, 0)
            },
            {
                "Kazakh_90_BIN",
                new CollationLookup.CollationInfo(1087, 0)
            },
            {
                "Kazakh_90_BIN2",
                new CollationLookup.CollationInfo(1087, 0)
            },
            {
                "Korean_90_BIN",
                new CollationLookup.CollationInfo(1042, 0)
            },
            {
                "Korean_90_BIN2",
                new CollationLookup.CollationInfo(1042, 0)
            },
            {
                "Korean_Wansung_BIN",
                new CollationLookup.CollationInfo(1042, 0)
            },
            {
                "Korean_Wansung_BIN2",
                new CollationLookup.CollationInfo(1042, 0)
            },
            {
                "Latin1_General_BIN",
                new CollationLookup.CollationInfo(1033, 0)
            },
            {
                "Latin1_General_BIN2",
                new CollationLookup.CollationInfo(1033, 0)
            },
            {
                "Latvian_BIN",
                new CollationLookup.CollationInfo(1062, 0)
            },
            {
                "Latvian_BIN2",
                new CollationLookup.CollationInfo(1062, 0)
            },
            {
                "Lithuanian_BIN",
                new CollationLookup.CollationInfo(1063, 0)
            },
            {
                "Lithuanian_BIN2",
                new CollationLookup.CollationInfo(1063, 0)
            },
            {
                "Macedonian_FYROM_90_BIN",
                new CollationLookup.CollationInfo(1071, 0)
            },
            {
                "Macedonian_FYROM_90_BIN2",
                new CollationLookup.CollationInfo(1071, 0)
            },
            {
                "Modern_Spanish_BIN",
                new CollationLookup.CollationInfo(3082, 0)
            },
            {
                "Modern_Spanish_BIN2",
                new CollationLookup.CollationInfo(3082, 0)
            },
            {
                "Polish_BIN",
                new CollationLookup.CollationInfo(1045, 0)
            },
            {
                "Polish_BIN2",
                new CollationLookup.CollationInfo(1045, 0)
            },
            {
                "Romanian_BIN",
                new CollationLookup.CollationInfo(1048, 0)
            },
            {
                "Romanian_BIN2",
                new CollationLookup.CollationInfo(1048, 0)
            },
            {
                "Slovak_BIN",
                new CollationLookup.CollationInfo(1051, 0)
            },
            {
                "Slovak_BIN2",
                new CollationLookup.CollationInfo(1051, 0)
            },
            {
                "Slovenian_BIN",
                new CollationLookup.CollationInfo(1060, 0)
            },
            {
                "Slovenian_BIN2",
                new CollationLookup.CollationInfo(1060, 0)
            },
            {
                "Syriac_90_BIN",
                new CollationLookup.CollationInfo(1114, 0)
            },
            {
                "Syriac_90_BIN2",
                new CollationLookup.CollationInfo(1114, 0)
            },
            {
                "Tatar_90_BIN",
                new CollationLookup.CollationInfo(1092, 0)
            },
            {
                "Tatar_90_BIN2",
                new CollationLookup.CollationInfo(1092, 0)
            },
            {
                "Thai_BIN",
                new CollationLookup.CollationInfo(1054, 0)
            },
            {
                "Thai_BIN2",
                new CollationLookup.CollationInfo(1054, 0)
            },
            {
                "Traditional_Spanish_BIN",
                new CollationLookup.CollationInfo(1034, 0)
            },
            {
                "Traditional_Spanish_BIN2",
                new CollationLookup.CollationInfo(1034, 0)
            },
            {
                "Turkish_BIN",
                new CollationLookup.CollationInfo(1055, 0)
            },
            {
                "Turkish_BIN2",
                new CollationLookup.CollationInfo(1055, 0)
            },
            {
                "Ukrainian_BIN",
                new CollationLookup.CollationInfo(1058, 0)
            },
            {
                "Ukrainian_BIN2",
                new CollationLookup.CollationInfo(1058, 0)
            },
            {
                "Uzbek_Latin_90_BIN",
                new CollationLookup.CollationInfo(1091, 0)
            },
            {
                "Uzbek_Latin_90_BIN2",
                new CollationLookup.CollationInfo(1091, 0)
            },
            {
                "Vietnamese_BIN",
                new CollationLookup.CollationInfo(1066, 0)
            },
            {
                "Vietnamese_BIN2",
                new CollationLookup.CollationInfo(1066, 0)
            },
            {
                "SQL_Latin1_General_CP437_BIN",
                new CollationLookup.CollationInfo(1033, 0)
            },
            {
                "SQL_Latin1_General_CP437_BIN2",
                new CollationLookup.CollationInfo(1033, 0)
            },
            {
                "SQL_Latin1_General_CP850_BIN",
                new CollationLookup.CollationInfo(1033, 0)
            },
            {
                "SQL_Latin1_General_CP850_BIN2",
                new CollationLookup.CollationInfo(1033, 0)
            }
        };
    }

    /// <summary>
    /// Immutable pair of a culture id and the CompareOptions derived from a table flag word. Both
    /// values are fixed in the constructor. An instance can therefore be shared by the static
    /// tables and by the CompareStrings cache without copying.
    /// </summary>
    internal class CollationInfo
    {
        /// <summary>
        /// Culture id exactly as given to the constructor. It is not validated here. Whatever
        /// consumes Lcid, such as CompareInfo.GetCompareInfo in CompareStrings and in the
        /// ordinalCompareInfo initializer, is the first place a bad value can be rejected.
        /// </summary>
        private readonly int lcid;

        /// <summary>
        /// Final CompareOptions after the constructor's bit translation. For binary-table entries
        /// it is always None, because their flag word is 0. CompareStrings reads it only on the
        /// culture path.
        /// </summary>
        private readonly System.Globalization.CompareOptions options;
        /// <summary>
        /// Read by CompareStrings to build the CompareInfo or the binary comparers for a newly
        /// cached id, and by the ordinalCompareInfo initializer.
        /// </summary>
        internal int Lcid
        {
            get
            {
                return this.lcid;
            }
        }

        /// <summary>
        /// Passed as the third argument to CompareInfo.Compare, and only for culture-table
        /// collations.
        /// </summary>
        internal System.Globalization.CompareOptions Options
        {
            get
            {
                return this.options;
            }
        }

        /// <summary>
        /// Translates a table flag word into CompareOptions. Bits 1 and 2 pass through unchanged,
        /// and they already equal IgnoreCase and IgnoreNonSpace. Each of three higher bits is
        /// cleared and replaced by a CompareOptions flag. The three steps test disjoint input bits,
        /// and none flips a bit that a later step tests, so their order does not change the result.
        /// Example: 196611 (CI_AI) becomes 27, that is IgnoreCase, IgnoreNonSpace, IgnoreKanaType
        /// and IgnoreWidth.
        /// </summary>
        internal CollationInfo(int LCID, int compareOptions)
        {
            // Stored as given, with no range check.
            this.lcid = LCID;
            // In the culture table, bit 131072 is set for names without WS; no binary entry sets
            // it.
            if ((131072 & compareOptions) != 0)
            {
                // 131088 is 131072 + 16, so the XOR clears the tested bit and flips 16, which is
                // CompareOptions.IgnoreWidth. The flip sets 16 because no table word carries that
                // bit. An input already holding both bits would end with IgnoreWidth cleared.
                // Example: 131074 (CS_AI_KS) gives 18, IgnoreNonSpace plus IgnoreWidth.
                compareOptions ^= 131088;
            }
            // In the culture table, bit 65536 is set for names without KS. The step above neither
            // sets nor clears it, so this test sees the original bit.
            if ((65536 & compareOptions) != 0)
            {
                // 65544 is 65536 + 8, so the XOR clears the tested bit and flips 8, which is
                // CompareOptions.IgnoreKanaType. As with the step above, the flip sets the flag
                // because table words never carry bit 8. Example: 65537 (CI_AS_WS) gives 9,
                // IgnoreCase plus IgnoreKanaType.
                compareOptions ^= 65544;
            }
            // Bit 4096 is tested the same way. Neither earlier step touches it, so the test sees
            // the original input bit.
            if ((4096 & compareOptions) != 0)
            {
                // 536875008 is 536870912 + 4096, so the XOR clears the tested bit and flips
                // 536870912, which is CompareOptions.StringSort. Example: an input of 4097 would
                // give 536870913, IgnoreCase plus StringSort.
                compareOptions ^= 536875008;
            }
            // The cast keeps every remaining bit as it is, so whatever survives the three steps
            // becomes a CompareOptions flag directly. Full trace: 196609 (Latin1_General_CI_AS)
            // becomes 65553 after the first step and 25 after the second. The third step leaves it
            // unchanged, giving IgnoreCase, IgnoreKanaType and IgnoreWidth.
            this.options = (System.Globalization.CompareOptions)compareOptions;
        }
    }
}
