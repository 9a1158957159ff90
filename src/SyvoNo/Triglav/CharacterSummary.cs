/*
 * A serializable summary of one character. The full constructor creates a new record with a fresh
 * id, creation time and app version. copyFrom rebuilds the summary from full save data, and update
 * refreshes only the progress fields.
 */
using UnityEngine;
using System;

namespace SyvoNo.Triglav
{
    //--------------------------------------------------------------------------------------------------------------
    [System.Serializable]
	public class CharacterSummary : CharacterSummaryBase
    {
        public string lastFloorName = string.Empty;
        public int enterIndex = 0;
        public long experience = 0;
        public long gold = 0;
        public long kill = 0;
		public float playTime;
		public bool isRIP = false;

		public CharacterSummary() { }

		public CharacterSummary(string name, Universe.PlayerClass playerClass, string lastFloorName, int enterIndex, long experience, long gold, long kill, long death, float playTime)
		{
			createDataVersion = Application.version;

			this.name = name;
			this.playerClass = playerClass;
			this.lastFloorName = lastFloorName;
			this.enterIndex = enterIndex;
			this.experience = experience;
			this.gold = gold;
			this.kill = kill;
			this.playTime = playTime;
			// Format N gives 32 hex digits without hyphens. The creation time on the next line is
			// taken in UTC.
			id = Guid.NewGuid().ToString("N");
			creatDateTime = DateTime.UtcNow.ToString("yyyy/MM/dd HH:mm:ss");
		}

		public void copyFrom(CharacterSaveData characterSaveData)
		{
			createDataVersion = characterSaveData.createDataVersion;
			id = characterSaveData.id;
			name = characterSaveData.name;
			playerClass = characterSaveData.playerClass;
			creatDateTime = characterSaveData.creatDateTime;
			// Delegating to update keeps the progress fields in one place, and also stamps
			// lastUpdateDataVersion.
			update(characterSaveData);
		}

		public void update(CharacterSaveData characterSaveData)
		{
			// Stamped with the running app version rather than copied from the save, so it records
			// which build last refreshed this summary.
			lastUpdateDataVersion = Application.version;
			lastFloorName = characterSaveData.lastFloorName;
			enterIndex = characterSaveData.enterIndex;
			experience = characterSaveData.experience;
			gold = characterSaveData.gold;
			kill = characterSaveData.kill;
			playTime = characterSaveData.playTime;
			isRIP = characterSaveData.isRIP;
		}
    }
}
