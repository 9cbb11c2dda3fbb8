// Stands in for the SmartFox client's ByteArray (Sfs2X.Util): a byte buffer that compresses itself with zlib.
using System.IO;
using System.IO.Compression;

namespace Sfs2X.Util
{
	public class ByteArray
	{
		private byte[] buffer;

		public ByteArray()
		{
			buffer = new byte[0];
		}

		public ByteArray(byte[] buf)
		{
			buffer = buf ?? new byte[0];
		}

		public byte[] Bytes
		{
			get { return buffer; }
			set { buffer = value ?? new byte[0]; }
		}

		public int Length
		{
			get { return buffer.Length; }
		}

		/// <summary>Tells whether Bytes holds zlib data (set by Compress, cleared by Uncompress).</summary>
		public bool Compressed { get; set; }

		public void Compress()
		{
			using (MemoryStream output = new MemoryStream())
			{
				using (ZLibStream zlib = new ZLibStream(output, CompressionLevel.Optimal, true))
				{
					zlib.Write(buffer, 0, buffer.Length);
				}
				buffer = output.ToArray();
			}
			Compressed = true;
		}

		public void Uncompress()
		{
			using (MemoryStream input = new MemoryStream(buffer))
			using (ZLibStream zlib = new ZLibStream(input, CompressionMode.Decompress))
			using (MemoryStream output = new MemoryStream())
			{
				zlib.CopyTo(output);
				buffer = output.ToArray();
			}
			Compressed = false;
		}
	}
}
