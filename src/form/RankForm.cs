/*
 * Declares an empty RankForm class with no members or base type.
 */
using kairo.unity.ui;
using java.lang;

namespace form
{
	public class RankForm
	{
	}
}
