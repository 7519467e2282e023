/*
 * Implements a 4x4 sliding-tile puzzle control. Setting a source image cuts a scaled copy into
 * sixteen PictureBox tiles, hides the bottom-right tile as the blank and shuffles. Two parallel
 * 4x4 arrays indexed [column, row] hold the state: the boxes stay in fixed cells, and m_TileHomes
 * records whose picture each cell shows, with null marking the blank. A click slides a
 * neighbouring tile into the blank with a short animation. Once every picture is home, the whole
 * image replaces the tiles and the solved handlers are raised.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

internal class PuzzleSlider : UserControl
{

	/// <summary>
	/// This multicast delegate is changed through AddSolvedHandler and RemoveSolvedHandler and is
	/// invoked from ShowWinScreen.
	/// </summary>
	EventHandler m_PuzzleSolvedHandler;

	private Container components = null;

	private PictureBox[,] m_Tiles = null;
	private TileInfo[,] m_TileHomes = null;

	public void AddSolvedHandler(EventHandler value)
	{
		m_PuzzleSolvedHandler += value;
	}

	public void RemoveSolvedHandler(EventHandler value)
	{
		m_PuzzleSolvedHandler -= value;
	}

	public PuzzleSlider()
	{
		initializeComponent();
	}

	protected override void Dispose( bool disposing )
	{
		if( disposing )
		{
			if (components != null) 
			{
				components.Dispose();
			}
		}
		base.Dispose( disposing );
	}


	private void initializeComponent()
	{
		BackColor = Color.Yellow;
		Name = "Slider";
		Size = new Size( 360, 320 );
		SizeChanged += OnSizeChanged;
	}

	/// <summary>
	/// Requires _PuzzleImage to be set. For a 360x320 control each tile is 90x80, and tile (1,2)
	/// sits at (90,160) with the image drawn at (-90,-160) so it shows that region. Fractional
	/// sizes are truncated: at width 362, columns land at 0, 90, 181 and 271, each 90 pixels wide.
	/// </summary>
	public void BuildTiles()
	{
		Bitmap bmp = new Bitmap(_PuzzleImage, new Size(Width, Height));

		m_Tiles = new PictureBox[4,4];	
		m_TileHomes = new TileInfo[4,4];

		float TileWidth = Width / 4f;
		float TileHeight = Height / 4f;

		// Removes the previous tiles, or the win picture, before rebuilding.
		Controls.Clear();
		SuspendLayout();
		for (int row = 0 ; row < 4 ; row++)
		{
			for (int column = 0 ; column < 4 ; column ++)
			{
				m_Tiles[column, row] = new PictureBox();
				m_Tiles[column, row].Location = new Point((int)(column * TileWidth), (int)(row * TileHeight));
				m_Tiles[column, row].Size = new Size((int)TileWidth, (int)TileHeight);
				m_Tiles[column, row].Visible = true;
				m_Tiles[column, row].BorderStyle = BorderStyle.FixedSingle;
				m_Tiles[column, row].Image = new Bitmap(m_Tiles[column, row].Width, m_Tiles[column, row].Height);
				m_Tiles[column, row].MouseDown += OnMouseDown;
				m_Tiles[column, row].Tag = new Point(column, row);
				m_TileHomes[column, row] = new TileInfo();
				m_TileHomes[column, row].homeColumn = column;
				m_TileHomes[column, row].homeRow = row;
				Graphics g = Graphics.FromImage(m_Tiles[column, row].Image);
				g.DrawImageUnscaled(bmp, -m_Tiles[column, row].Left, -m_Tiles[column, row].Top, m_Tiles[column, row].Width, m_Tiles[column, row].Height);
				g.Dispose();
				Controls.Add(m_Tiles[column, row]);		   

			}			
		}
		m_Tiles[3, 3].Image = new Bitmap(m_Tiles[0, 0].Width, m_Tiles[0, 0].Height);
		m_Tiles[3, 3].Visible = false;
		// A null home marks the blank, and OnMouseDown and GameOver rely on that marker.
		m_TileHomes[3, 3] = null;
		
		ShufflePictures();
		ResumeLayout();

		bmp.Dispose();
	}

	Image _PuzzleImage = null;

	public Image GetSourceImage()
	{
		return _PuzzleImage;
	}

	public void SetSourceImage(Image value)
	{
		if (value == null || Handle == IntPtr.Zero)
			return;
		_PuzzleImage = value; 
		// Rebuilding reshuffles, so setting an image again restarts the puzzle.
		BuildTiles(); 
	}

	private void OnMouseDown(object sender, MouseEventArgs e)
	{
		PictureBox clickedBox = (PictureBox)sender;
		
		Point mousePositionInControl = new Point(e.X, e.Y);
		// The click is moved into control coordinates and the cell is taken from pixel position.
		// Math.Min covers the leftover pixels from integer division: at width 362 the tile width
		// is 90, so x=361 gives 4, which is clamped to 3.
		mousePositionInControl.Offset(clickedBox.Left, clickedBox.Top);

		int TileWidth = Width / 4;
		int TileHeight = Height / 4;

		int x = Math.Min(mousePositionInControl.X / TileWidth, 3);
		int y = Math.Min(mousePositionInControl.Y / TileHeight, 3);

		int toX = -1;
		int toY = -1;

		if (x > 0 && m_TileHomes[x-1, y] == null)
		{
			toX = x-1;
			toY = y;
		}
		else if (x < 3 && m_TileHomes[x+1, y] == null)
		{
			toX = x+1;
			toY = y;
		}
		else if (y > 0 && m_TileHomes[x, y-1]== null)
		{
			toX = x;
			toY = y - 1;
		}			
		else if (y < 3 && m_TileHomes[x, y+1] == null)
		{
			toX = x;
			toY = y + 1;
		}

		
		if (toX != -1 && toY != -1)
		{
			MoveTiles(x,y, toX,toY);				
		}
		// The win check runs after every click, including clicks that move nothing.
		if (GameOver())
		{
			ShowWinScreen();
		}
	}

	private void MoveTiles(int fromX, int fromY, int toX, int toY)
	{

		PictureBox movingTile = new PictureBox();
		movingTile.Image = m_Tiles[fromX, fromY].Image;
		movingTile.Location = m_Tiles[fromX, fromY].Location;
		movingTile.Size = m_Tiles[fromX, fromY].Size;
		movingTile.BorderStyle = BorderStyle.FixedSingle;
		movingTile.Visible = true;
		Controls.Add(movingTile);
		movingTile.BringToFront();
		m_Tiles[fromX, fromY].Visible = false;
		Refresh();

		int TileWidth = Width / 4;
		int TileHeight = Height / 4;
		
		float loopsPerAnimation = 10;
		// The move is split into 10 steps of 10 ms each. With a tile width of 90, moving one cell
		// right advances 9 pixels per step.
		float xMove = (((float)toX - (float)fromX) * TileWidth )/ loopsPerAnimation;
		float yMove = (((float)toY - (float)fromY) * TileHeight) / loopsPerAnimation;
		int movingTileX = movingTile.Left;
		int movingTileY =  movingTile.Top;
		
		for (int i = 0 ; i < loopsPerAnimation ; i++)
		{
			movingTile.Location = new Point((int)(movingTileX + (xMove * i)), (int)(movingTileY + (yMove * i)));
			System.Threading.Thread.Sleep(10);
		}
		
		SuspendLayout();
		
		m_Tiles[fromX, fromY].Visible = true;
		Controls.Remove(movingTile);
		// The overlay is removed and the cells' contents are swapped, so the picture ends up in
		// the target cell.
		MoveTilePictures(fromX, fromY, toX, toY);
		ResumeLayout();

	}

	private void ShowWinScreen()
	{	
		SuspendLayout();	
		Controls.Clear();
		PictureBox bkImage = new PictureBox();
		bkImage.Image = _PuzzleImage;
		bkImage.BorderStyle = BorderStyle.FixedSingle;
		bkImage.Location = new Point(0,0);
		bkImage.Size = new Size(Width,Height);
		bkImage.SizeMode = PictureBoxSizeMode.StretchImage;

		Controls.Add(bkImage);
		ResumeLayout();
		if (m_PuzzleSolvedHandler != null)
		{
			// Inform the game that it's been successful
			// for any special behaviour they wish
			m_PuzzleSolvedHandler(this, EventArgs.Empty);
		}
	}
	/// <summary>
	/// The step is -1 or +1 on a randomly chosen axis. At an edge the step is reversed: from (3,3),
	/// +1 on x gives 4, which is out of range, so the blank moves to (2,3).
	/// </summary>
	private void ShufflePictures()
	{
		Random generator = new Random();
		// The 50 random moves slide the blank into a neighbouring cell, so the result stays
		// solvable but need not be far from solved.
		int blankX = 3;
		int blankY = 3;
		for (int repeatShuffle = 0 ; repeatShuffle < 50 ; repeatShuffle ++)
		{
		
			int step = generator.Next(0, 2) * 2 - 1;
			int toX = blankX;
			int toY = blankY;

			if (generator.Next(0, 2) == 0)
				toX = (blankX + step < 0 || blankX + step > 3) ? blankX - step : blankX + step;
			else
				toY = (blankY + step < 0 || blankY + step > 3) ? blankY - step : blankY + step;

		
			MoveTilePictures(blankX, blankY, toX, toY);
			blankX = toX;
			blankY = toY;
		}
		
	}
	/// <summary>
	/// The blank cell is ignored. The break leaves only the inner loop, but ret stays false.
	/// </summary>
	private bool GameOver()
	{
		bool ret = true;
		for (int y = 0 ; y < 4 ; y++)
		{
			for (int x = 0 ; x < 4;x++)
			{

				if (m_TileHomes[x, y] != null)
				{
					if (m_TileHomes[x, y].homeColumn != x || m_TileHomes[x, y].homeRow != y)
					{
						ret = false;
						break;
					}
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// Swaps the home entry, the image and the visibility between two cells, so the blank travels
	/// while the boxes stay in place.
	/// </summary>
	private void MoveTilePictures(int fromX, int fromY, int toX, int toY)
	{
		TileInfo tempTile = m_TileHomes[fromX, fromY];
		
		m_TileHomes[fromX, fromY] = m_TileHomes[toX, toY];
		m_TileHomes[toX, toY] = tempTile;

		
		Image tempImage = m_Tiles[fromX, fromY].Image;
		bool tempVisible = m_Tiles[fromX, fromY].Visible;

		m_Tiles[fromX, fromY].Image = m_Tiles[toX, toY].Image;
		m_Tiles[fromX, fromY].Visible = m_Tiles[toX, toY].Visible;

		m_Tiles[toX, toY].Image = tempImage;
		m_Tiles[toX, toY].Visible = tempVisible;

	}

	private void OnSizeChanged(object sender, EventArgs e)
	{
		// Resizing rebuilds and reshuffles once an image has been set.
		if (_PuzzleImage != null)
			BuildTiles();
	}

	private class TileInfo
	{
		public int homeColumn;
		public int homeRow;
	}
}
