/*
 * Works out a player's power, speed, accuracy and rating from character, racket, hat and
 * experience level. Only power depends on the inputs in the end: speed copies it, accuracy is 100
 * and rating is ten times power.
 */
using UnityEngine;

[System.Serializable]
public class PlayerStats {
	public int power;
	public int speed;
	public int accuracy;
	public int rating;
	public int exp;

	public PlayerStats(GameData.CharacterData characterData, GameData.RacketData racketData, GameData.HatData hatData, int expLevel, bool isAiPlayer) {
		if(characterData.aiData == null) {
			Debug.LogError("The CSV file is missing AI data for character: " + characterData.identifier);
		}

		// AI players use the AI base power and get no racket or hat power bonus.
		power = (isAiPlayer ? characterData.aiData.basePower : characterData.basePower) + expLevel;
		speed = characterData.baseSpeed + racketData.bonusSpeed + expLevel;
		accuracy = characterData.baseAccuracy + racketData.bonusAccuracy + expLevel;

		if(!isAiPlayer) {
			power += racketData.bonusPower;
		}
		if(hatData != null && !isAiPlayer) {
			power += hatData.bonusPower;
			speed += hatData.bonusSpeed;
			accuracy += hatData.bonusAccuracy;
		}

		// For example, a human with base power 5, racket bonus 2 and exp 3 ends with power 10,
		// speed 10 and rating 100.
		speed = power;
		accuracy = 100;

		rating = 10 * power;
		exp = expLevel;
	}

	public void ForcePowerLevel(int power) {
		this.power = power;
		speed = power;
		accuracy = 100;
		rating = 10 * power;
	}

	public float CalcMovementSpeed() {
		// Lerp clamps t to 0–1, so any speed at or above powerRequiredForMaxSpeed moves at the
		// maximum. Half that value gives the midpoint.
		return Mathf.Lerp(GameData.instance.minMovementSpeed, GameData.instance.maxMovementSpeed, (float) speed / GameData.instance.powerRequiredForMaxSpeed);
	}

	public static int CalcCurrentPlayerPR() {
		// Uses the human formula on the current selection, giving the rating without building a
		// PlayerStats.
		int power = GameData.SelectedCharacter().basePower + GameData.SelectedRacket().bonusPower + GameData.GetExpLevelForSelectedCharacter();
		GameData.HatData hat = GameData.SelectedHat();
		if(hat != null) { power += hat.bonusPower; }
		return 10 * power;
	}
}
