using System.Collections.Generic;

/// <summary>
/// To and From hold MessageDefinition ids. Data starts as an empty list, not null.
/// </summary>
public class MessageData
{
	
	public MessageData ()
	{
		this.Data = new List<object> ();
	}
	
	public int To {
		get;
		set;
	}

	public int From {
		get;
		set;
	}

	public int EventType {
		get;
		set;
	}

	public List<object> Data {
		get;
		set;
	}
}
