using UnityEngine;

namespace Vuforia
{
	/// <summary>
	/// Scene component for a tracked word, relying entirely on the base word-tracking behaviour.
	/// </summary>
	public class WordBehaviour : WordAbstractBehaviour 
	{
		// no additional code required
	}
}
