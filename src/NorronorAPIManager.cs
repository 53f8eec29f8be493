using UnityEngine;

/// <summary>
/// Talks to the game portal through the hosting page: high-score boards are shown and scores are
/// saved by calling the page's ShowHighscores and SaveHighscore functions.
/// </summary>
public class NorronorAPIManager : MonoBehaviour
{
	public class HighscoreData
	{
		public int board;
		public string title;

		public HighscoreData(int _board, string _title)
		{
			board = _board;
			title = _title;
		}
	}

	public void ShowHighscores(HighscoreData data)
	{
		Application.ExternalCall("ShowHighscores", data.board, data.title);
	}

	public void SaveHighscore(int score, uint board, string title)
	{
		Application.ExternalCall("SaveHighscore", score, board, title);
	}
}
