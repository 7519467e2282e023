using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalriLio.Shared.Controls.InteractiveHelp
{
	/// <summary>
	/// What a help window shows: the help text named by a resource id in a source, the control
	/// that asked, its icon or image, colours, title and size.
	/// </summary>
	internal class HelpRequest : IHelpRequestLayout
	{
		private readonly HelpResources source;
		private readonly string resourceId;
		private readonly Control owner;
		private readonly Icon icon;
		private readonly Image image;
		private readonly Color backColor;
		private string title;
		private bool showOnOwnThread;
		private Size size = new Size(300, 400);
		private Font font;
		private EventHandler<ValueEventArgs<Size>> sizeChanged;
		private EventHandler<ValueEventArgs<Exception>> error;

		public HelpRequest(HelpResources source, string resourceId, Control owner, Icon icon)
			: this(source, resourceId, owner, null, SystemColors.Info)
		{
			this.icon = icon;
		}

		public HelpRequest(HelpResources source, string resourceId, Control owner, Image image, Color backColor)
		{
			this.source = source;
			this.resourceId = resourceId;
			this.owner = owner;
			this.image = image;
			this.backColor = backColor;
			this.title = resourceId;
		}

		public string Title
		{
			get { return title; }
			set { title = value; }
		}

		public void SetTitle(string value)
		{
			// An empty title keeps the resource id as the window caption.
			if (!string.IsNullOrEmpty(value))
			{
				title = value;
			}
		}

		public bool ShowOnOwnThread
		{
			get { return showOnOwnThread; }
			set { showOnOwnThread = value; }
		}

		public void SetFont(Font value)
		{
			font = value;
		}

		public Font Font
		{
			get { return font; }
		}

		public Control GetOwner()
		{
			return owner;
		}

		public Icon Icon
		{
			get { return icon; }
		}

		public Image Image
		{
			get { return image; }
		}

		public Color BackColor
		{
			get { return backColor; }
		}

		/// <summary>
		/// The help text; null when the source has none under the resource id.
		/// </summary>
		public string GetText()
		{
			try
			{
				return source == null ? null : source.GetObject<string>(resourceId);
			}
			catch (Exception ex)
			{
				OnError(ex);
				return null;
			}
		}

		public void AddSizeChanged(EventHandler<ValueEventArgs<Size>> handler)
		{
			sizeChanged += handler;
		}

		public void AddError(EventHandler<ValueEventArgs<Exception>> handler)
		{
			error += handler;
		}

		public void OnError(Exception ex)
		{
			EventHandler<ValueEventArgs<Exception>> handler = error;
			if (handler != null)
			{
				handler(this, new ValueEventArgs<Exception>(ex));
			}
		}

		Size IHelpRequestLayout.Size
		{
			get { return size; }
			set { ((IHelpRequestLayout)this).SetWindowSize(value); }
		}

		void IHelpRequestLayout.SetWindowSize(Size value)
		{
			if (size == value)
			{
				return;
			}
			size = value;
			EventHandler<ValueEventArgs<Size>> handler = sizeChanged;
			if (handler != null)
			{
				handler(this, new ValueEventArgs<Size>(value));
			}
		}
	}
}
