// Stand-in for Unity's input: the number of fingers down, kept by the canvas's touch queue.
namespace UnityEngine
{
	public static class Input
	{
		public static int touchCount { get; internal set; }
	}
}
