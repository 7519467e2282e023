using System;
using System.Resources;
using System.Xml;
using ZalriLio.Shared.Utils.CommandLine;

	/// <summary>
	/// A base class used to implement simple classes consisting primarily of an Xml definition and simple property accessors
	/// </summary>
	internal abstract class DefinitionBase
	{
		/// <summary>
		/// The XML element backing this object. It may be assigned only once.
		/// </summary>
		private XmlElement m_definition;
		
		// preventing the public creation of this base class
		internal DefinitionBase()		{}

		internal DefinitionBase(XmlElement definition)
		{
			m_definition = definition;
		}
		
		protected XmlElement Definition
		{
			get	{ return m_definition; }
			set
			{
				// Replacing an existing definition is treated as an internal error: the exit code
				// is set first and then the exception is thrown.
				if(m_definition != null)
				{
					ProcessExitCode.SetExitCode(ExitCode.InternalError);
					throw new ArgumentException(ArgDefinitionStrings.E_ArgDefnAlreadyInit());
				}
				
				m_definition = value;
			}
		}
		
		/// <summary>
		/// The help text of an exit code or an enumeration value: the element's trimmed text.
		/// </summary>
		internal string HelpText
		{
			get { return InnerText; }
		}

		internal string InnerText
		{
			get	
			{	
				string innerText = Definition.InnerText;
				// Trimmed so that surrounding whitespace in the XML does not leak into the values.
				return innerText == null ? null : innerText.Trim();	
			}
		}

		protected bool HasAttribute(string attName)
		{
			return Definition.Attributes[attName] != null;
		}
		
		/// <summary>
		/// Returns null when the attribute is absent, which lets callers tell a missing attribute
		/// from an empty one.
		/// </summary>
		protected string GetAttributeValue(string attName)
		{
			XmlAttribute att = Definition.Attributes[attName];
			
			if(att == null)
				return null;
				
			string innerText = att.InnerText;
			return innerText == null ? null : innerText.Trim();			
		}
		
		protected bool GetBoolAttribute(string attName, bool defaultValue)
		{
			XmlAttribute att = Definition.Attributes[attName];
			
			if(att == null)
				return defaultValue;
			
			// A missing or unparsable value falls back to the default, so bad XML never throws
			// here. bool.Parse accepts "true" and "false" in any case.
			try
			{
				return bool.Parse(att.Value);
			}
			catch(ArgumentNullException)
			{
				return defaultValue;
			}
			catch(FormatException)
			{
				return defaultValue;
			}
		}

		internal string GetChildText(string childNodeName)
		{
			// Looks only at the first direct child element with that name; returns null if there
			// is none.
			XmlElement childNode = Definition[childNodeName];
			if (childNode == null)
				return null;

			string innerText = childNode.InnerText;
			return innerText == null ? null : innerText.Trim();
		}

	}
