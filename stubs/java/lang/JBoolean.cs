// Framework: Java-style boxed boolean (java.lang.Boolean).
namespace java.lang
{
	public class JBoolean
	{
		private readonly bool value_;

		public JBoolean(bool value)
		{
			value_ = value;
		}

		public bool BooleanValue()
		{
			return value_;
		}

		// Java Boolean compares by value.
		public override bool Equals(object obj)
		{
			return obj is JBoolean && ((JBoolean)obj).value_ == value_;
		}

		public override int GetHashCode()
		{
			return value_ ? 1231 : 1237;
		}

		public override string ToString()
		{
			return value_ ? "true" : "false";
		}
	}
}
