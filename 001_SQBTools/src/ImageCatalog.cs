/*
 * Builds one shared list of object-kind icons on first request, and maps each object kind to its
 * position in that list and to the name of its tree folder. GetImage reads the cached list without
 * creating it, so GetImageList must have run before it is called.
 */
using System.Windows.Forms;

using ZalriLio.ObjectLevelRecovery.Properties;

static partial class ImageCatalog
{
	static ImageList _imagelist;

	public static ImageList GetImageList()
	{
		// The list is built only once. The order of these Add calls fixes each icon's position,
		// and ObjectGroupKeyToInt relies on it, so inserting or moving an image shifts every later
		// kind onto the wrong icon.
		if (_imagelist == null)
		{
			_imagelist = new ImageList();
			_imagelist.ColorDepth = ColorDepth.Depth32Bit;
			_imagelist.Images.Add(Resources.SSMSITMDatabase);/* 0*/

			_imagelist.Images.Add(Resources.FileNotASqlBackup);	/* 1*/
			_imagelist.Images.Add(Resources.ErrorOpeningFile);/* 2*/
			_imagelist.Images.Add(Resources.NativeOlr); /* 3*/

			_imagelist.Images.Add(Resources.MainFormNObjectsSelectedImage);/* 4*/
			_imagelist.Images.Add(Resources.Emergency);/* 5*/
			_imagelist.Images.Add(Resources.LocalServersImage);/* 6*/

			_imagelist.Images.Add(Resources.ChooseBackupFormOkCol);/* 7*/
			_imagelist.Images.Add(Resources.FileNotABackup);/* 8*/
			_imagelist.Images.Add(Resources.NoSqlBackupFiles);/* 9*/
			_imagelist.Images.Add(Resources.ErrorFailedToRestoreObject);/* 10*/
		}
		return _imagelist;
	}
	public static System.Drawing.Image GetImage(ObjectGroupKey type)
	{
		return _imagelist.Images[ObjectGroupKeyToInt(type)];
	}

	/// <summary>
	/// The image list position of an object kind: the type codes 1 to 11 take positions 0 to 10.
	/// </summary>
	public static int ObjectGroupKeyToInt(ObjectGroupKey type)
	{
		// For example, a code of 3 gives position 2.
		return (int)type - 1;
	}

	public static int GetImageIndex(ObjectGroupKey type)
	{
		return ObjectGroupKeyToInt(type);
	}

	/// <summary>
	/// The name of the tree folder that holds objects of this kind.
	/// </summary>
	public static string GetFolderName(ObjectGroupKey type)
	{
		switch (type)
		{
			case ObjectGroupKey.StoredProcedure: return "Stored Procedures";
			case ObjectGroupKey.View: return "Views";
			case ObjectGroupKey.UserDefinedType: return "User-Defined Types";
			case ObjectGroupKey.Rule: return "Rules";
			case ObjectGroupKey.Function: return "Functions";
			case ObjectGroupKey.Default: return "Defaults";
			case ObjectGroupKey.Table: return "Tables";
			case ObjectGroupKey.XmlSchemaCollection: return "XML Schema Collections";
			case ObjectGroupKey.Schema: return "Schemas";
		}
		// Kinds without a case here use their enum member name as the folder name.
		return type.ToString();
	}
}
