// Stand-in for the hosting web page and the games portal: ExternalEval is logged, ExternalCall reaches a high-score portal kept in memory.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine
{
	public static class Outside
	{
		static readonly Dictionary<int, List<int>> s_Boards = new Dictionary<int, List<int>>();

		/// <summary>The scores submitted to a board, best first (a copy).</summary>
		public static IList<int> Board(int board)
		{
			List<int> scores;
			return s_Boards.TryGetValue(board, out scores) ? new List<int>(scores) : new List<int>();
		}

		/// <summary>Application.ExternalEval: the page would run the script; here it is logged.</summary>
		internal static void Eval(string js)
		{
			System.Console.Error.WriteLine("[page] " + js);
		}

		/// <summary>Application.ExternalCall: the page's portal functions
		/// SaveHighscore(score, board, title) and ShowHighscores(board, title); anything else is logged.</summary>
		internal static void Call(string functionName, object[] args)
		{
			args = args ?? new object[0];
			if (functionName == "SaveHighscore" && args.Length >= 2 && IsNumber(args[0]) && IsNumber(args[1]))
			{
				int score = System.Convert.ToInt32(args[0], CultureInfo.InvariantCulture);
				int board = System.Convert.ToInt32(args[1], CultureInfo.InvariantCulture);
				List<int> scores;
				if (!s_Boards.TryGetValue(board, out scores)) s_Boards[board] = scores = new List<int>();
				int at = 0;
				while (at < scores.Count && scores[at] >= score) at++;
				scores.Insert(at, score);
				System.Console.Error.WriteLine("[portal] saved " + score.ToString(CultureInfo.InvariantCulture) + " to board " + board.ToString(CultureInfo.InvariantCulture)
					+ (args.Length > 2 ? " (" + args[2] + ")" : ""));
			}
			else if (functionName == "ShowHighscores" && args.Length >= 1 && IsNumber(args[0]))
			{
				int board = System.Convert.ToInt32(args[0], CultureInfo.InvariantCulture);
				IList<int> scores = Board(board);
				StringBuilder line = new StringBuilder("[portal] board " + board.ToString(CultureInfo.InvariantCulture) + ":");
				if (scores.Count == 0) line.Append(" no scores");
				for (int i = 0; i < scores.Count; i++)
					line.Append(' ').Append((i + 1).ToString(CultureInfo.InvariantCulture)).Append(". ").Append(scores[i].ToString(CultureInfo.InvariantCulture));
				if (args.Length > 1) line.Append(" (").Append(args[1]).Append(')');
				System.Console.Error.WriteLine(line.ToString());
			}
			else
			{
				string[] parts = new string[args.Length];
				for (int i = 0; i < args.Length; i++) parts[i] = System.Convert.ToString(args[i], CultureInfo.InvariantCulture);
				System.Console.Error.WriteLine("[page] " + functionName + "(" + string.Join(", ", parts) + ")");
			}
		}

		static bool IsNumber(object o)
		{
			return o is int || o is uint || o is long || o is ulong || o is short || o is ushort || o is byte || o is sbyte;
		}

		/// <summary>Clears the boards.</summary>
		internal static void ResetInternal() { s_Boards.Clear(); }
	}
}
