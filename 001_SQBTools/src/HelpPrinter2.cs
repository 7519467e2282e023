using System;
using System.Collections.Generic;
using System.IO;

	/// <summary>
	/// A base class for printers that print help information to the console or any TextWriter
	/// </summary>
	internal abstract class HelpPrinter2 : ConnectionBase, HelpPrinter, IDisposable
	{
		/// <summary>
		/// These are set by each public Print call before any abstract hook runs, so the hooks read
		/// Spec and Writer for the current call only.
		/// </summary>
		private CommandLineSpec m_spec;
		private TextWriter m_writer;

		/// <summary>
		/// The header for the command line utility
		/// </summary>
		protected abstract void PrintHeader();

		/// <summary>
		/// The product name and version for the command line utility
		/// </summary>
		protected abstract void PrintProduct();

		/// <summary>
		/// The copyright name and version for the command line utility
		/// </summary>
		protected abstract void PrintCopyright();

		/// <summary>
		/// The command and arguments - in the form 'C:\> ProductExe.exe /arg1 /arg2 ..."
		/// </summary>
		protected abstract void PrintCommand();

		/// <summary>
		/// The description of the command line utility
		/// </summary>
		protected abstract void PrintDescription();
		
		/// <summary>
		/// The header for the section describing exit codes
		/// </summary>
		protected abstract void PrintExitCodesHeading();
		
		/// <summary>
		/// The particular description for the exit code
		/// </summary>
		protected abstract void PrintExitCode(ExitCodeSpec code);
		
		/// <summary>
		/// The footer for the section describing exit codes.
		/// </summary>
		protected abstract void PrintExitCodesFooter();

		/// <summary>
		/// The header for the section describing arguments, that preempts the printing of argument definitions
		/// </summary>
		protected abstract void PrintOptionsHeading();

		/// <summary>
		/// Prints basic information about the argument like the name, arg ID etc
		/// </summary>
		protected abstract void PrintArgumentBasicInformation(ArgDefinition arg);

		/// <summary>
		/// Prints the text describing the argument definition
		/// </summary>
		/// <param name="arg"></param>
		protected abstract void PrintArgumentDescription(ArgDefinition arg);

		/// <summary>
		/// The heading stating that what follows is deprecated
		/// </summary>
		protected abstract void PrintDeprecatedHeader();
		
		/// <summary>
		/// Starts the enumeration drop-down (the values for an enumerated option)
		/// </summary>
		protected abstract void PrintEnumerationValuesHeader(SubTypeSpec subType);
		
		/// <summary>
		/// Print details about a possible value that can be supplied for an option
		/// </summary>
		protected abstract void PrintEnumValueDefinition(EnumValueSpec valDef);
		
		/// <summary>
		/// Prints the heading for the deprecated enumeration values
		/// </summary>
		protected abstract void PrintDeprecatedEnumValHeader();
		
		/// <summary>
		/// Closes the enumeration drop-down
		/// </summary>
		protected abstract void PrintEnumerationFooter();

		/// <summary>
		/// The footer for the command-line utilities help section
		/// </summary>
		protected abstract void PrintFooter();

		/// <summary>
		/// The command-line specification being printed
		/// </summary>
		protected CommandLineSpec Spec
		{
			get { return m_spec; }
		}

		/// <summary>
		/// The writer the help is printed to
		/// </summary>
		protected TextWriter Writer
		{
			get { return m_writer; }
		}

		#region HelpPrinter Members

		public virtual void PrintProductTitleLine(CommandLineSpec spec, TextWriter writer)
		{
			m_spec = spec;
			m_writer = writer;
			
			PrintHeader();
			PrintProduct();
			PrintCopyright();
		}

		public virtual void PrintHelp(CommandLineSpec spec, TextWriter writer)
		{
			m_spec = spec;
			m_writer = writer;

			PrintCommand();
			PrintDescription();
			
			// Exit codes are listed only in the extended help mode, and only if the spec defines
			// any.
			if (CommandLineParser.IsModeTwo && Spec.ExitCodeDefinitions.Count > 0)
			{
				PrintExitCodesHeading();
				
				foreach (ExitCodeSpec info in Spec.ExitCodeDefinitions)
					PrintExitCode(info);
					
				PrintExitCodesFooter();
			}
			
			PrintOptionsHeading();

			// Now actually loop through the command-line arguments and gather/print the information about each of them
			// Deprecated arguments are held back and only printed in the extended help mode
			List<ArgDefinition> deprecateds = new List<ArgDefinition>();
			// Hidden arguments are skipped entirely. Deprecated ones are collected so they are
			// printed after all current options, under their own heading.
			foreach(ArgDefinition arg in Spec.ArgDefinitionsInOrder)
			{
				if (!arg.Visible)
					continue;
				
				if (arg.Deprecated)
					deprecateds.Add(arg);
				else
					PrintArgAndChildren(arg);
			}

			// if we're supposed to show the deprecateds, do so
			if (CommandLineParser.IsModeTwo && deprecateds.Count > 0)
			{
				PrintDeprecatedHeader();

				foreach(ArgDefinition arg in deprecateds)
					PrintArgAndChildren(arg);
			}

			PrintFooter();
		}
		
		/// <summary>
		/// Prints an argument and the enumeration values it can take
		/// </summary>
		private void PrintArgAndChildren(ArgDefinition arg) 
		{
			PrintArgumentBasicInformation(arg);
			PrintArgumentDescription(arg);

			// outside the extended help mode, ignore the definition of the possible values to choose from
			if (!CommandLineParser.IsModeTwo)
				return;

			// Enumeration values are shown only for ENUM arguments and for the ENUM parts of a
			// composite argument; other kinds print only the name and description.
			switch(arg.Type)
			{
				case ArgumentKind.Enum:
					// A plain enum argument passes a null SubTypeSpec, so
					// PrintEnumerationValuesHeader must accept null.
					PrintEnumerationValues(	arg.RefName, null);
					return;

				case ArgumentKind.Compound:
				{
					CompoundArgumentDefinition compositeArg = arg.CompoundSpecification;
					
					// Each ENUM child of a composite gets its own header and footer block.
					for(int i = 0, n = compositeArg.SubTypeCount; i < n; i++)
					{
						SubTypeSpec child = compositeArg.GetSubType(i);
		
						if(child.Kind == ArgumentKind.Enum)
							PrintEnumerationValues(child.Ref, child);
					}
					break;
				}
			}
		}
		
		private void PrintEnumerationValues(string typeName, SubTypeSpec enumArg)
		{
			PrintEnumerationValuesHeader(enumArg);

			// The enumeration is looked up by name in the spec currently being printed.
			EnumerationSpec enumType = m_spec.GetEnum(typeName);

			List<EnumValueSpec> deprecateds = new List<EnumValueSpec>();
			foreach (EnumValueSpec valDef in enumType.GetValues())
			{
				// Deprecated values are held back so they follow the current values, and they
				// appear only in the extended mode.
				if(valDef.IsDeprecated())				deprecateds.Add(valDef);
				else								PrintEnumValueDefinition(valDef);
			}
		
			if(CommandLineParser.IsModeTwo && deprecateds.Count > 0)
			{
				// Print the heading for the deprecated enums
				PrintDeprecatedEnumValHeader();
		
				foreach(EnumValueSpec deprecated in deprecateds)
					PrintEnumValueDefinition(deprecated);
			}
			
			// Print a footer for the enumeration values
			PrintEnumerationFooter();
		}
		#endregion
	}
