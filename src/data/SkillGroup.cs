/*
 * Parses a skill group from a string: an id, then a count, then that many nested int arrays, each
 * read with GetDoubleArray into list_.
 */
namespace data
{
	using StringArrayStream = ext.util.StringArrayStream;
	
	public class SkillGroup : BaseData
	{
        public int[][][] list_;

        public SkillGroup(){
        }

        public static SkillGroup UnPack(string s)
        {
            StringArrayStream ss = new StringArrayStream(s);
            SkillGroup data = new SkillGroup();
            data.id_ = ss.GetInt();
            data.list_ = new int[ss.GetInt()][][];
            for (int i = 0; i < data.list_.Length; i++)
            {
                data.list_[i] = ss.GetDoubleArray();
            }
            return data;
        }
    }
}
