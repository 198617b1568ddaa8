using data;
using Xunit;

namespace tests
{
	public class DataTableTests
	{
		[Fact]
		public void StageRowUnpacksThroughItsOwnUnPack()
		{
			Stage st = Stage.UnPack("12,3,4,5,6");
			Assert.Equal(Stage.TYPE_SEA, st.type_);
			Assert.Equal(12, st.id_);
			Assert.Equal(6, st.leftID_);
			Assert.False(st.IsShadow());
		}
	}
}
