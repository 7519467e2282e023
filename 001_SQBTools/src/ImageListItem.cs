/// <summary>
/// Holds a display value, an optional tag and an image list position for one entry. ToString
/// returns the value's own text, so Value must be non-null whenever the item is shown as text.
/// </summary>
class ImageListItem
{
	#region Instance Fields
	private object _value;
	private object _tag;
	private int _imageIndex;
	#endregion

	#region Constructors
	public ImageListItem(object value, int imageIndex)
	{
		this.Value = value;
		this.ImageIndex = imageIndex;
	}
	public ImageListItem(object value, object tag, int imageIndex)
	{
		this.Value = value;
		this.Tag = tag;
		this.ImageIndex = imageIndex;
	}
	#endregion

	#region Instance Properties
	public object Value
	{
		get { return _value; }
		set { _value = value; }
	}
	public object Tag
	{
		get { return _tag; }
		set { _tag = value; }
	}
	public int ImageIndex
	{
		get { return _imageIndex; }
		set { _imageIndex = value; }
	}
	#endregion

	#region ToString
	public override string ToString()
	{
		return this.Value.ToString();
	}
	#endregion
}
