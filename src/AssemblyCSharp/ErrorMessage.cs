/*
 * Shows a message by writing the given string into its linked UI Text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AssemblyCSharp
{
	public class ErrorMessage : MonoBehaviour
	{
		public Text errorMessageText;

		public void SetErrorMessageText(string errorMessage)
		{
			errorMessageText.text = errorMessage;
		}
	}
}
