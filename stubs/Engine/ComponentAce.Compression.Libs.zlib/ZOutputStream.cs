// Stand-in for the zlib port's ComponentAce.Compression.Libs.zlib.ZOutputStream, used here only as an
// inflater: zlib data (RFC 1950) written to it comes out inflated into the stream it wraps, through
// System.IO.Compression.ZLibStream. Each Write hands on at once all the output the data so far gives.
using System;
using System.IO;
using System.IO.Compression;

namespace ComponentAce.Compression.Libs.zlib
{
	public class ZOutputStream : Stream
	{
		private readonly Stream _out;
		private readonly MemoryStream _input = new MemoryStream();
		private long _inflatedCount;

		public ZOutputStream(Stream out_Renamed)
		{
			_out = out_Renamed ?? throw new ArgumentNullException(nameof(out_Renamed));
		}

		public override bool CanRead
		{
			get { return false; }
		}

		public override bool CanSeek
		{
			get { return false; }
		}

		public override bool CanWrite
		{
			get { return true; }
		}

		public override long Length
		{
			get { throw new NotSupportedException(); }
		}

		public override long Position
		{
			get { throw new NotSupportedException(); }
			set { throw new NotSupportedException(); }
		}

		/// <summary>
		/// Takes more compressed bytes and writes to the wrapped stream the inflated bytes they add. The
		/// compressed data is inflated again from its start each time, and only the bytes not handed on
		/// before are written. Data that ends early gives what it holds so far; corrupt data throws
		/// InvalidDataException.
		/// </summary>
		public override void Write(byte[] buffer, int offset, int count)
		{
			ValidateBufferArguments(buffer, offset, count);
			if (count == 0)
			{
				return;
			}
			_input.Write(buffer, offset, count);

			byte[] inflated = InflateAvailable();
			if (inflated.Length > _inflatedCount)
			{
				_out.Write(inflated, (int)_inflatedCount, (int)(inflated.Length - _inflatedCount));
				_inflatedCount = inflated.Length;
			}
		}

		public override void Flush()
		{
			_out.Flush();
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			throw new NotSupportedException();
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new NotSupportedException();
		}

		public override void SetLength(long value)
		{
			throw new NotSupportedException();
		}

		/// <summary>As the library does, closing this stream closes the stream it wraps.</summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_out.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>Inflates the compressed bytes that have come so far.</summary>
		private byte[] InflateAvailable()
		{
			MemoryStream output = new MemoryStream();
			using (ZLibStream inflater = new ZLibStream(new MemoryStream(_input.GetBuffer(), 0, (int)_input.Length, false), CompressionMode.Decompress))
			{
				inflater.CopyTo(output);
			}
			return output.ToArray();
		}
	}
}
