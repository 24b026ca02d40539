/*
 * Holds one scene's time and dim level as plain mutable integers.
 */
namespace FeatureClo
{
	public class CloScene
	{
		public CloScene(int time, int dimLevel)
		{
			Time = time;
			DimLevel = dimLevel;
		}

		public int Time { get; set; }

		public int DimLevel { get; set; }
	}
}
