// Framework: reads the entries of a jar (zip) archive held in memory.
using System;
using System.IO;
using System.IO.Compression;
using java.io;

namespace kairo.unity.io
{
	public class JarInflater
	{
		private ZipArchive zip_;

		/// Throws for null or for bytes that are not a zip archive.
		public JarInflater(byte[] data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data", "no archive data");
			}
			zip_ = new ZipArchive(new MemoryStream(data, false), ZipArchiveMode.Read);
		}

		/// The bytes of the entry; throws FileNotFoundException if the archive has none by that name.
		public byte[] GetData(string name)
		{
			if (zip_ == null)
			{
				throw new ObjectDisposedException("JarInflater");
			}
			ZipArchiveEntry e = zip_.GetEntry(name);
			if (e == null)
			{
				throw new FileNotFoundException("no entry in archive: " + name);
			}
			using (Stream s = e.Open())
			using (MemoryStream ms = new MemoryStream())
			{
				s.CopyTo(ms);
				return ms.ToArray();
			}
		}

		public InputStream GetInputStream(string name)
		{
			return new ByteArrayInputStream(GetData(name));
		}

		public void Close()
		{
			if (zip_ != null)
			{
				zip_.Dispose();
			}
			zip_ = null;
		}
	}
}
