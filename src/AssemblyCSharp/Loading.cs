/*
 * Spinner overlay that rotates its assigned image around Z every frame at 1000 degrees per second,
 * scaled by frame time.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AssemblyCSharp
{
	 public class Loading : MonoBehaviour
	{
		private static Loading _instance = null;
		public static Loading Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new Loading();
				}

				return _instance;
			}
		}
		public Image lodingItem;

		 void Update()
		{
			lodingItem.transform.Rotate(new Vector3(0f, 0f, 1000f) * Time.deltaTime);
		}

	
	}


}
