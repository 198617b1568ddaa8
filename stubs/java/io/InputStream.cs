// Framework: Java-style byte input stream (java.io.InputStream).
namespace java.io
{
	public abstract class InputStream
	{
		/// The next byte as 0..255, or -1 at the end of the stream.
		public abstract int Read();

		public virtual int Read(byte[] b)
		{
			return Read(b, 0, b.Length);
		}

		/// Reads up to len bytes into b at off; the count read, or -1 at the end of the stream.
		public virtual int Read(byte[] b, int off, int len)
		{
			if (len == 0)
			{
				return 0;
			}
			int c = Read();
			if (c == -1)
			{
				return -1;
			}
			b[off] = (byte)c;
			int i = 1;
			for (; i < len; i++)
			{
				c = Read();
				if (c == -1)
				{
					break;
				}
				b[off + i] = (byte)c;
			}
			return i;
		}

		/// Skips up to n bytes; the count skipped.
		public virtual long Skip(long n)
		{
			long i = 0;
			while (i < n && Read() != -1)
			{
				i++;
			}
			return i;
		}

		/// Bytes that can be read without blocking.
		public virtual int Available()
		{
			return 0;
		}

		// A plain stream holds nothing to release.
		public virtual void Close()
		{
		}
	}
}
