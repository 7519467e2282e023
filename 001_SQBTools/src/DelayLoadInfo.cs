/// <summary>
/// Pairs a name with a flag saying whether it is delay-loaded; the constructor sets both, and
/// either can be changed later through its property.
/// </summary>
class DelayLoadInfo
{
	#region Instance Fields
	private string _value;
	private bool _start;
	#endregion

	#region Constructors
	public DelayLoadInfo(string name, bool delayLoaded)
	{
		this.Name = name;
		this.DelayLoaded = delayLoaded;
	}
	#endregion

	#region Instance Properties
	public string Name
	{
		get { return _value; }
		set { _value = value; }
	}

	public bool DelayLoaded
	{
		get { return _start; }
		set { _start = value; }
	}
	#endregion
}
