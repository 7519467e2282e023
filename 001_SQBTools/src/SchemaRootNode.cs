/*
 * Acts as the tree's root component and writes the enclosing xsd:schema element. The opening call
 * writes namespace declarations from its context, the form defaults set by ConvertSchema, and an
 * xsd:import for each included namespace; the closing call writes the end tag.
 */
using System;

internal sealed class SchemaRootNode : SchemaComponent
{
	private bool attributeFormQualified;
	private bool elementFormQualified;

	private readonly SchemaNamespaceContext context;
	
	/// <summary>
	/// Takes Int32.MaxValue as its component id.
	/// </summary>
	internal SchemaRootNode(SchemaNamespaceContext cache):base(Int32.MaxValue)
	{
		context = cache;
	}			

	internal bool AttributeFormQualified
	{
		get { return attributeFormQualified; }
		set { attributeFormQualified = value; }
	}

	internal bool ElementFormQualified
	{
		get { return elementFormQualified; }
		set { elementFormQualified = value; }
	}


	internal override void Write(WriteContext writeInformation)
	{
		if (!writeInformation.IsClosing)
		{
			writeInformation.Writer.AppendText("<xsd:schema");

			foreach (SchemaNamespaceContext.NamespaceDeclaration writeSpace in context.GetNamespaceDeclarations())
			{
				// Declarations marked includeOnly are left out of these attributes but can still
				// produce an import below.
				if (!writeSpace.includeOnly) 
				{
					writeInformation.Writer.AppendText(" " + 
						writeSpace.prefix + "=\"" + 
						writeSpace.namespaceUri + "\"");
				}
			}
			
			if (this.AttributeFormQualified)
				writeInformation.Writer.AppendText(" attributeFormDefault=\"qualified\"");
			
			if (this.ElementFormQualified)
				writeInformation.Writer.AppendText(" elementFormDefault=\"qualified\"");
			
			writeInformation.Writer.AppendText(">");

			foreach (SchemaNamespaceContext.NamespaceDeclaration writeSpace in context.GetNamespaceDeclarations())
			{
				if (writeSpace.include) 
				{
					writeInformation.Writer.AppendText("<xsd:import namespace=\"" + 
						writeSpace.namespaceUri + "\" />");
				}
			}
		}
		else
			writeInformation.Writer.AppendText("</xsd:schema>");
	}
}
