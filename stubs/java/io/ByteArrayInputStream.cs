// Framework: Java-style input stream over a byte array (java.io.ByteArrayInputStream).
using System;

namespace java.io
{
	public class ByteArrayInputStream : InputStream
	{
		private readonly byte[] buf_;
		private int pos_;
		private readonly int count_;

		public ByteArrayInputStream(byte[] buf)
		{
			buf_ = buf;
			pos_ = 0;
			count_ = buf.Length;
		}

		public override int Read()
		{
			return pos_ < count_ ? buf_[pos_++] : -1;
		}

		public override int Read(byte[] b, int off, int len)
		{
			if (pos_ >= count_)
			{
				// At the end a zero-length read gives 0 here, where Java's ByteArrayInputStream
				// gives -1.
				return len == 0 ? 0 : -1;
			}
			int n = Math.Min(len, count_ - pos_);
			Array.Copy(buf_, pos_, b, off, n);
			pos_ += n;
			return n;
		}

		public override long Skip(long n)
		{
			long k = Math.Max(0, Math.Min(n, count_ - pos_));
			pos_ += (int)k;
			return k;
		}

		public override int Available()
		{
			return count_ - pos_;
		}
	}
}
