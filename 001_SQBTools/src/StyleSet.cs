/*
 * Holds one TextStyle for each of seven control states and turns an edit to any of them into its
 * own Changed notification. Every style's Changed handler points to OnStyleChanged, which forwards
 * only when the sender is one of the current seven. Enumeration yields the current styles in a
 * fixed order, and both the forwarding check and the initial subscription record reuse it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

internal class StyleSet : EnumerableBase<TextStyle>
{
	private TextStyle normal;
	private TextStyle hover;
	private TextStyle pressed;
	private TextStyle disabled;
	private TextStyle focused;
	private TextStyle selected;
	private TextStyle checkedStyle;
	/// <summary>
	/// Combined delegate of subscribers, changed under the instance lock by the Synchronized
	/// methods.
	/// </summary>
	private EventHandler changed;
	/// <summary>
	/// Styles already given an OnStyleChanged handler, so an instance assigned twice is not
	/// subscribed twice and does not raise Changed twice per edit.
	/// </summary>
	private readonly HashSet<TextStyle> subscribed = new HashSet<TextStyle>();

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void AddChanged(EventHandler handler)
	{
		changed = (EventHandler)Delegate.Combine(changed, handler);
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void RemoveChanged(EventHandler handler)
	{
		changed = (EventHandler)Delegate.Remove(changed, handler);
	}

	private void OnChanged()
	{
		if (changed != null)
		{
			changed(this, EventArgs.Empty);
		}
	}

	public StyleSet()
	{
		normal = new TextStyle();
		hover = new TextStyle();
		pressed = new TextStyle();
		disabled = new TextStyle();
		focused = new TextStyle();
		selected = new TextStyle();
		checkedStyle = new TextStyle();
		// Each default state starts with its own border width, e.g. 1 for normal and 3 for both
		// pressed and disabled.
		normal.BorderWidth = 1;
		hover.BorderWidth = 2;
		pressed.BorderWidth = 3;
		disabled.BorderWidth = 3;
		focused.BorderWidth = 4;
		selected.BorderWidth = 5;
		checkedStyle.BorderWidth = 4;
		normal.AddChanged(new EventHandler(OnStyleChanged));
		hover.AddChanged(new EventHandler(OnStyleChanged));
		pressed.AddChanged(new EventHandler(OnStyleChanged));
		disabled.AddChanged(new EventHandler(OnStyleChanged));
		focused.AddChanged(new EventHandler(OnStyleChanged));
		selected.AddChanged(new EventHandler(OnStyleChanged));
		checkedStyle.AddChanged(new EventHandler(OnStyleChanged));
		// Records the seven defaults as subscribed so that assigning one back later adds no second
		// handler.
		subscribed.UnionWith(this);
	}

	private void OnStyleChanged(object sender, EventArgs e)
	{
		foreach (TextStyle style in this)
		{
			// Matched by reference: a replaced style keeps its handler, but its edits stop being
			// forwarded once it is no longer one of the seven.
			if (ReferenceEquals(style, sender))
			{
				OnChanged();
				return;
			}
		}
	}

	private TextStyle Subscribe(TextStyle style)
	{
		// Null is stored as it is, without subscribing.
		if (style != null && subscribed.Add(style))
		{
			style.AddChanged(new EventHandler(OnStyleChanged));
		}
		return style;
	}

	/// <summary>
	/// Setters subscribe to the assigned instance without raising Changed, so edits to an
	/// assigned style are reported.
	/// </summary>
	public TextStyle Normal
	{
		get
		{
			return normal;
		}
		set
		{
			normal = Subscribe(value);
		}
	}

	public TextStyle Hover
	{
		get
		{
			return hover;
		}
		set
		{
			hover = Subscribe(value);
		}
	}

	public TextStyle Pressed
	{
		get
		{
			return pressed;
		}
		set
		{
			pressed = Subscribe(value);
		}
	}

	public TextStyle Disabled
	{
		get
		{
			return disabled;
		}
		set
		{
			disabled = Subscribe(value);
		}
	}

	public TextStyle Focused
	{
		get
		{
			return focused;
		}
		set
		{
			focused = Subscribe(value);
		}
	}

	public TextStyle Selected
	{
		get
		{
			return selected;
		}
		set
		{
			selected = Subscribe(value);
		}
	}

	public TextStyle Checked
	{
		get
		{
			return checkedStyle;
		}
		set
		{
			checkedStyle = Subscribe(value);
		}
	}

	/// <summary>
	/// Yields the current field values, which can include null after a null assignment.
	/// </summary>
	public override IEnumerator<TextStyle> GetEnumerator()
	{
		yield return normal;
		yield return hover;
		yield return pressed;
		yield return disabled;
		yield return focused;
		yield return selected;
		yield return checkedStyle;
	}
}
