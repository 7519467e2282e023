using System;
using System.Xml;
using System.Collections.Generic;
using ZalriLio.Shared.Utils.CommandLine;

#region Internal Classes

#region CompoundArgumentDefinition

/// <summary>
/// Holds the sub-types of a compound argument definition.
/// </summary>
[System.Reflection.DefaultMember("Item")]
internal sealed class CompoundArgumentDefinition : DefinitionBase
{
    private readonly IList<SubTypeSpec> _subTypes;

    internal CompoundArgumentDefinition(
        XmlElement              compoundMetaDef
        ) : base(compoundMetaDef)
    {
        _subTypes = new List<SubTypeSpec>();

        // we expect child nodes, as compound args must have sub-types
        if (!compoundMetaDef.HasChildNodes)
        {
            // A compound element with no child nodes at all is rejected before the sub-types are
            // read.
            throw new MetaDefinitionException(ArgDefinitionStrings.E_NoSubTypes());
        }

        foreach (XmlNode node in compoundMetaDef.ChildNodes)
        {
            XmlElement subTypeDef = node as XmlElement;
            // Text, comments, and elements other than "subType" are skipped.
            if (null == subTypeDef || !"subType".Equals(node.Name))
            {
                continue;
            }

            _subTypes.Add(new SubTypeSpec(subTypeDef));
        }

        // At least two sub-types are needed. For example, a compound with one subType and one
        // comment counts as one, and is rejected.
        if (_subTypes.Count < 2)
        {
            throw new MetaDefinitionException(ArgDefinitionStrings.E_TooFewSubTypes());
        }
    }

    #region Public Methods and Properties

    /// <summary>
    /// Returns the number of contained 'subargs', i.e. the size of the compound arg..
    /// </summary>
    public int SubTypeCount => _subTypes.Count;

    /// <summary>
    /// returns the 'sub-arg' defined for index i, of the compound 'sub-arg' list.  
    /// </summary>
    /// <param name="index">the zero-based index of the decendant argDef </param>
    /// <returns>The 'sub-arg' defined for index i,of the compound 'sub-arg' list</returns>
    public SubTypeSpec GetSubType(int index) => _subTypes[index];

    #endregion
}

#endregion CompoundArgumentDefinition

#endregion Internal Classes
