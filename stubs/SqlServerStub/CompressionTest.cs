// A stand-in for SQL Server for this project's programs and tests: the compression test behind the
// procedures master..sqbtest, sqbteststatus and sqbtestcancel. It reads a database file in 1 MB
// blocks and adds up each block's compressed size at four levels: zlib levels 1, 5 and 9, and LZMA
// (xz preset 6) as the fourth, stronger level.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace SqlServerStub
{
	internal class CompressionTest
	{
		public const int Running = 0, Completed = 1, Cancelled = 2;
		private const int BlockSize = 1 << 20;

		private readonly object sync = new object();
		private long processed, level1, level2, level3, level4;
		private int status;
		private volatile bool cancel;

		/// <summary>The current figures: ProcessedSize, Level1Size..Level4Size and Status.</summary>
		public object[] Snapshot()
		{
			lock (sync)
				return new object[] { processed, level1, level2, level3, level4, status };
		}

		public void Cancel()
		{
			cancel = true;
		}

		/// <summary>
		/// Runs the test over the file and returns the final figures. It stops after the current
		/// block when cancelled through sqbtestcancel or when interrupted (an attention from the client).
		/// </summary>
		public object[] Run(string file, int delayMs, Func<bool> interrupted)
		{
			lock (sync)
			{
				processed = level1 = level2 = level3 = level4 = 0;
				status = Running;
				cancel = false;
			}
			bool stopped = false;
			if (File.Exists(file))
			{
				byte[] block = new byte[BlockSize];
				using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				{
					while (!stopped)
					{
						int length = Fill(stream, block);
						if (length == 0)
							break;
						long size1 = Zlib(block, length, 1), size2 = Zlib(block, length, 5), size3 = Zlib(block, length, 9), size4 = Lzma(block, length);
						lock (sync)
						{
							processed += length;
							level1 += size1;
							level2 += size2;
							level3 += size3;
							level4 += size4;
						}
						for (int waited = 0; waited < delayMs && !cancel && !interrupted(); waited += 10)
							Thread.Sleep(Math.Min(10, delayMs - waited));
						stopped = cancel || interrupted();
					}
				}
			}
			lock (sync)
				status = stopped ? Cancelled : Completed;
			return Snapshot();
		}

		private static int Fill(Stream stream, byte[] block)
		{
			int length = 0, read;
			while (length < block.Length && (read = stream.Read(block, length, block.Length - length)) > 0)
				length += read;
			return length;
		}

		[DllImport("libz.so.1")]
		private static extern int compress2(byte[] dest, ref ulong destLen, byte[] source, ulong sourceLen, int level);

		[DllImport("libz.so.1")]
		private static extern ulong compressBound(ulong sourceLen);

		[DllImport("liblzma.so.5")]
		private static extern int lzma_easy_buffer_encode(uint preset, int check, IntPtr allocator, byte[] input, UIntPtr inputSize, byte[] output, ref UIntPtr outputPosition, UIntPtr outputSize);

		[DllImport("liblzma.so.5")]
		private static extern UIntPtr lzma_stream_buffer_bound(UIntPtr uncompressedSize);

		private static long Zlib(byte[] data, int length, int level)
		{
			ulong size = compressBound((ulong)length);
			byte[] output = new byte[size];
			int result = compress2(output, ref size, data, (ulong)length, level);
			if (result != 0)
				throw new InvalidOperationException("zlib compress2 failed: " + result);
			return (long)size;
		}

		private static long Lzma(byte[] data, int length)
		{
			UIntPtr bound = lzma_stream_buffer_bound((UIntPtr)(ulong)length);
			byte[] output = new byte[(long)(ulong)bound];
			UIntPtr position = UIntPtr.Zero;
			// Preset 6 is xz's default; check 0 (none) leaves only the compressed data and headers.
			int result = lzma_easy_buffer_encode(6, 0, IntPtr.Zero, data, (UIntPtr)(ulong)length, output, ref position, bound);
			if (result != 0)
				throw new InvalidOperationException("lzma_easy_buffer_encode failed: " + result);
			return (long)(ulong)position;
		}
	}
}
