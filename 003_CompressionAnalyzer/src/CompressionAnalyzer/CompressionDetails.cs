/*
 * Holds the figures from one compression test: the bytes processed so far and the compressed size
 * at each of four levels. It is a plain mutable value type, and RefreshData treats a Level4Size of
 * -1 as meaning level 4 is unsupported.
 */
namespace CompressionAnalyzer
{
	/// <summary>
	/// Summary description for CompressionDetails.
	/// </summary>
	public struct CompressionDetails
	{
		private long m_processedSize;
		private long m_level1Size;
		private long m_level2Size;
		private long m_level3Size;
		private long m_level4Size;

		public long ProcessedSize
		{
			get { return m_processedSize; }
			set { m_processedSize = value; }
		} 

		public long Level1Size
		{
			get { return m_level1Size; }
			set { m_level1Size = value; }
		}
	
		public long Level2Size
		{
			get { return m_level2Size; }
			set { m_level2Size = value; }
		}

		public long Level3Size
		{
			get { return m_level3Size; }
			set { m_level3Size = value; }
		}

		public long Level4Size
		{
			get { return m_level4Size; }
			set { m_level4Size = value; }
		}
	}
}
