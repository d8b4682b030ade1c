using System;
using UnityEngine;
using DB.Cars;
using DB.Cards;
using DB.Race;
using LanteTra.Tools.Unity;

namespace DB.Activty
{
	/// <summary>
	/// Активность на карте города: гонка с соперником, наградой и местом на карте
	/// </summary>
	public class Activity
	{
		public RaceDefinition raceDefinition;
		public MapID map;
		public Vector2 mapPosition;
		public int randomSeed;

		public DriverDescription opponent;
		public CarInstanceInfo opponentCar;

		public int winMoney;
		public int looseMoney;
		public int winExpa;
		public int looseExpa;

		public BonusCard[] bonusCards;
		public bool cardsAreRandom;
		public RewardActionInfo addRewardInfo;

		/// <summary>
		/// Region binds its own completion and metric handlers here; Remove drops every one of
		/// them.
		/// </summary>
		public event Action<bool> onRaceEnded;

		public void RaceEnded(bool win)
		{
			if (onRaceEnded != null)
			{
				onRaceEnded(win);
			}
		}

		// 1 - лёгкая, 2 - нормальная, 3 - высокая, 4 - нереальная: последние заезды машины против времени соперника на 402м
		public int GetDifficulty(Car car)
		{
			// No drag history or no known opponent time (0 or less) falls back to normal
			// difficulty, 2.
			if (car == null || car.historyDragTime == null || opponentCar.drag_402 <= 0f)
			{
				return 2;
			}
			float playerTime = 0f;
			for (int i = 0; i < car.historyDragTime.Length; ++i)
			{
				playerTime += car.historyDragTime[i];
			}
			// Average 12.2 against an opponent time of 12.0 gives delta 0.2, which is difficulty
			// 3. An empty history array makes 0/0 NaN, so the result is 4.
			playerTime /= car.historyDragTime.Length;
			float delta = playerTime - opponentCar.drag_402;
			if (delta < -0.3f) { return 1; }
			if (delta < 0.2f) { return 2; }
			if (delta < 0.7f) { return 3; }
			return 4;
		}

		// активность заменена новой: отвязываем обработчики региона
		public virtual void Remove()
		{
			onRaceEnded = null;
		}
	}
}
