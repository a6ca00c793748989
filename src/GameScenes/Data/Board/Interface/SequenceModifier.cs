
/*
 * Declares only an Operator enum with Plus and Multiply; it holds no state.
 */
namespace GameScenes.Data.Board.Interface
{
	public class SequenceModifier
	{
		public SequenceModifier ()
		{
		}
		
		public enum Operator
		{
			Plus,
			Multiply
		}
	}
}
