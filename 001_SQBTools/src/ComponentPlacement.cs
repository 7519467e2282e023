/// <summary>
/// Holds one row describing how one component is placed inside another: the containing and placed
/// component ids, a placement id, the minimum and maximum occurrence counts and an optional default
/// value, all read from the reader's current row. Equals and GetHashCode compare only the two
/// counts and the default value, so placements with different ids but the same bounds and default
/// are equal. WriteOccurrenceAttributes turns the counts into use, minOccurs and maxOccurs text,
/// and each output is switched on by its own bit in flags. Example: min 0, max int.MaxValue, flags
/// 6 appends minOccurs="0" maxOccurs="unbounded"; with flags 2 it appends only minOccurs="0".
/// </summary>
internal sealed class ComponentPlacement {
	readonly int xml_component_id;
	readonly int placement_id;
	readonly int placed_xml_component_id;
	readonly int min_occurances;
	readonly int max_occurances;
	readonly string def_value;

	internal ComponentPlacement(AbstractDataReader reader)
	{
		xml_component_id = AbstractDataReader.GetInt32(reader, "xml_component_id", true, -1);
		placement_id = AbstractDataReader.GetInt32(reader, "placement_id", true, -1);
		placed_xml_component_id = AbstractDataReader.GetInt32(reader, "placed_xml_component_id", true, -1);
		min_occurances = AbstractDataReader.GetInt32(reader, "min_occurences", true, -1);
		max_occurances = AbstractDataReader.GetInt32(reader, "max_occurences", true, -1);
		def_value = AbstractDataReader.GetString2(reader, "default_value", false, null);
	}

	public override int GetHashCode()
	{
		return min_occurances ^ (max_occurances * 397) ^ (def_value == null ? 0 : def_value.GetHashCode());
	}

	public override bool Equals(object obj)
	{
		if (obj.GetType() != typeof(ComponentPlacement))
		{
			return false;
		}
		var other = (ComponentPlacement)obj;
		return (min_occurances == other.min_occurances && max_occurances == other.max_occurances && def_value == other.def_value);
	}

	internal int GetComponentId()
	{
		return xml_component_id;
	}

	internal int GetPlacementId()
	{
		return placement_id;
	}

	internal int GetPlacedComponentId()
	{
		return placed_xml_component_id;
	}

	internal int GetMinOccurs()
	{
		return min_occurances;
	}

	internal int GetMaxOccurs()
	{
		return max_occurances;
	}

	internal string GetDefaultValue()
	{
		return def_value;
	}

	internal void WriteOccurrenceAttributes(WriteContext context, int flags)
	{
		if (GetMinOccurs() == 0 && (GetMaxOccurs() == 0) && (flags & 8) == 8)
		{
			context.Writer.AppendText(" use=\"prohibited\"");
		}
		if (GetMinOccurs() == 1 && (GetMaxOccurs() == 1) && (flags & 32) == 32)
		{
			context.Writer.AppendText(" use=\"required\"");
		}
		if (GetMinOccurs() != 1 && (flags & 2) == 2)
		{
			context.Writer.AppendText(" minOccurs=\"" + GetMinOccurs() + "\"");
		}
		if (GetMaxOccurs() != 1)
		{
			var unbounded = ((flags & 4) == 4) && (GetMaxOccurs() == int.MaxValue);
			if (unbounded)
			{
				context.Writer.AppendText(" maxOccurs=\"unbounded\"");
			}
			else
			{
				if ((flags & 1) == 1)
				{
					context.Writer.AppendText(" maxOccurs=\"" + GetMaxOccurs() + "\"");
				}
			}
		}
	}
}
