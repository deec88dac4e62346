/*
 * Holds one shared, observable list of automatic players. Init appends one Constant and one
 * Simulation player, so calling it twice adds duplicates. The await only completes a task that is
 * already finished.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace com.garvilin.WeatherTyping.model.player
{
	/// <summary>
	/// 入力するやつのファクトリー。
	/// </summary>
	public class AutoPlayerFactory
	{
		public static ObservableCollection<IAutoPlayer> AutoPlayers { get; set; }

		static AutoPlayerFactory()
		{
			AutoPlayers = new ObservableCollection<IAutoPlayer>();
		}

		public static async Task Init()
		{
			AutoPlayers.Add(new AutoPlayerConstant());
			AutoPlayers.Add(new AutoPlayerSimulation());

			await Task.FromResult(default(object));
		}
	}
}
