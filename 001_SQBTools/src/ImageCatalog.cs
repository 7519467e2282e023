using System.Windows.Forms;

using ZalriLio.ObjectLevelRecovery.Properties;

static partial class ImageCatalog
{
	static ImageList _imagelist;

	/// <summary>
	/// Built once on first call and shared afterwards; not locked, so two threads calling at once
	/// could each build a list.
	/// </summary>
	public static ImageList GetImageList()
	{
		if (_imagelist == null)
		{
			_imagelist = new ImageList();
			// Set before any image is added, because images are stored at the depth current when
			// they are added.
			_imagelist.ColorDepth = ColorDepth.Depth32Bit;
			// The comments give each image's index, and ObjectGroupKeyToInt must map to these
			// positions, so append new images only at the end.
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
	/// <summary>
	/// Reads the field directly, so GetImageList must have run first or this throws
	/// NullReferenceException.
	/// </summary>
	public static System.Drawing.Image GetImage(ObjectGroupKey type)
	{
		return _imagelist.Images[ObjectGroupKeyToInt(type)];
	}
}
