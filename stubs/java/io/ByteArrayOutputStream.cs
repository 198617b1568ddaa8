// Framework: Java-style output stream into a growing byte array (java.io.ByteArrayOutputStream).
using System;

namespace java.io
{
	public class ByteArrayOutputStream : OutputStream
	{
		private byte[] buf_ = new byte[32];
		private int count_;

		private void Ensure(int size)
		{
			if (size > buf_.Length)
			{
				Array.Resize(ref buf_, Math.Max(size, buf_.Length * 2));
			}
		}

		public override void Write(int b)
		{
			Ensure(count_ + 1);
			buf_[count_++] = (byte)b;
		}

		public override void Write(byte[] b, int off, int len)
		{
			Ensure(count_ + len);
			Array.Copy(b, off, buf_, count_, len);
			count_ += len;
		}

		/// A copy of the bytes written so far.
		public byte[] ToByteArray()
		{
			byte[] ret = new byte[count_];
			Array.Copy(buf_, ret, count_);
			return ret;
		}
	}
}
