/*
 * Describes a kind of board object by category, name and symbol; ObjectType values count up from
 * Tile = 0.
 */
namespace GameScenes.Data{
	
	public class BoardObjectType
	{
		public BoardObjectType ()
		{
		}
		
		public ObjectType DataType {
			get;
			set;
		}

		public string Name {
			get;
			set;
		}

		public string Symbol {
		    get;
		    set;
		}
		
		public enum ObjectType
		{
            Tile = 0,
            Cube,
            Obstacle,
            Portal,
            TileBomb,
            Wall,
            
		}
	}
}
