using UnityEngine;

/// <summary>
/// The Reversi scene's popups: the special potion popup telling how the selected potion works,
/// and a general popup for messages. Taps on the board are ignored while either is visible.
/// </summary>
public class ReversiPopupManager : MonoBehaviour {

	public dfPanel dfp_specialPotPopup;
	public dfLabel dfl_specialPotText;
	public dfPanel dfp_generalPopup;
	public dfLabel dfl_generalText;

	public bool b_specialPotPopupVisible;
	public bool b_generalPopupVisible;

	// how each potion works, by potion type 1 to 3
	private string[] sA_potionTexts = new string[]{
		"Use Freeze on an Odd to ensure they cannot be changed again.",
		"Use Recover on any Odd that has already been turned to stone.",
		"Use Splash on an Odd to energize every surrounding Odd."};

	public void ShowSpecialPotPopup(int type) {
		dfl_specialPotText.Text = sA_potionTexts[type-1];
		dfp_specialPotPopup.Show();
		b_specialPotPopupVisible = true;
	}

	public void CloseSpecialPotPopup() {
		dfp_specialPotPopup.Hide();
		b_specialPotPopupVisible = false;
	}

	public void ShowGeneralPopup(string message) {
		dfl_generalText.Text = message;
		dfp_generalPopup.Show();
		b_generalPopupVisible = true;
	}

	public void CloseGeneralPopup() {
		dfp_generalPopup.Hide();
		b_generalPopupVisible = false;
	}
}
