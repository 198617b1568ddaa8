// Framework: a property save: value arrays made from defaults, written to and read from bytes.
using System;
using java.io;

namespace kairo.unity.util
{
	public class Property : PropertyBase
	{
		/// Nested property sets, saved after the values.
		public Property[] props;

		/// Copies the defaults, so later changes never touch the default arrays.
		public Property(Property[] defProps, int[] defInts, long[] defLngs, string[] defStrs, byte[][] defBins)
		{
			ints = defInts == null ? new int[0] : (int[])defInts.Clone();
			lngs = defLngs == null ? new long[0] : (long[])defLngs.Clone();
			strs = defStrs == null ? new string[0] : (string[])defStrs.Clone();
			bins = new byte[defBins == null ? 0 : defBins.Length][];
			for (int i = 0; i < bins.Length; i++)
			{
				bins[i] = defBins[i] == null ? null : (byte[])defBins[i].Clone();
			}
			props = new Property[defProps == null ? 0 : defProps.Length];
			for (int i = 0; i < props.Length; i++)
			{
				Property d = defProps[i];
				props[i] = d == null ? null : new Property(d.props, d.ints, d.lngs, d.strs, d.bins);
			}
		}

		/// Layout: each array as a count then its values (ints, longs, strings, byte blocks with
		/// -1 for null), then the nested sets, each as a length-prefixed block.
		public byte[] ToByteArray()
		{
			ByteArrayOutputStream os = new ByteArrayOutputStream();
			StreamUtil.WriteInt(os, ints.Length);
			foreach (int v in ints)
			{
				StreamUtil.WriteInt(os, v);
			}
			StreamUtil.WriteInt(os, lngs.Length);
			foreach (long v in lngs)
			{
				StreamUtil.WriteLong(os, v);
			}
			StreamUtil.WriteInt(os, strs.Length);
			foreach (string v in strs)
			{
				StreamUtil.WriteString(os, v);
			}
			StreamUtil.WriteInt(os, bins.Length);
			foreach (byte[] v in bins)
			{
				StreamUtil.Write(os, v, true);
			}
			StreamUtil.WriteInt(os, props.Length);
			foreach (Property p in props)
			{
				StreamUtil.Write(os, p == null ? null : p.ToByteArray(), true);
			}
			return os.ToByteArray();
		}

		/// Reads bytes made by ToByteArray over the current values. Saved values beyond the
		/// current array sizes are skipped; slots the data lacks keep their present (default)
		/// values. Throws on empty or cut-off data.
		public void Load(byte[] data)
		{
			ByteArrayInputStream s = new ByteArrayInputStream(data);
			int n = StreamUtil.ReadInt(s);
			for (int i = 0; i < n; i++)
			{
				int v = StreamUtil.ReadInt(s);
				if (i < ints.Length) ints[i] = v;
			}
			n = StreamUtil.ReadInt(s);
			for (int i = 0; i < n; i++)
			{
				long v = StreamUtil.ReadLong(s);
				if (i < lngs.Length) lngs[i] = v;
			}
			n = StreamUtil.ReadInt(s);
			for (int i = 0; i < n; i++)
			{
				string v = StreamUtil.ReadString(s);
				if (i < strs.Length) strs[i] = v;
			}
			n = StreamUtil.ReadInt(s);
			for (int i = 0; i < n; i++)
			{
				byte[] v = StreamUtil.Read(s, true);
				if (i < bins.Length) bins[i] = v;
			}
			n = StreamUtil.ReadInt(s);
			for (int i = 0; i < n; i++)
			{
				byte[] v = StreamUtil.Read(s, true);
				if (i < props.Length && v != null && props[i] != null) props[i].Load(v);
			}
		}
	}
}
