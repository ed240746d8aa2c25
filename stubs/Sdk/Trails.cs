// Stand-in for the trail renderer asset (PigeonCoopToolkit.Effects.Trails): a renderer stand-in
// that holds its state; nothing is drawn.
namespace PigeonCoopToolkit.Effects.Trails
{
	public class TrailRenderer_Base : UnityEngine.MonoBehaviour
	{
		public bool Emit = true;
		public int ClearCount;

		public void ClearSystem(bool emitState)
		{
			ClearCount++;
			Emit = emitState;
		}
	}
}
