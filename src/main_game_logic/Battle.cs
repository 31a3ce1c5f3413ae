/*
 * Decodes a battle participant from a big-endian packet made of three length-prefixed blocks:
 * identity and rating, personal profile, then runes with bonus values and an optional skill tree.
 * BattlePlayer reads them in that order and passes a nested block to BattlePlayerBonusValues,
 * which looks up bonuses by rune type. BattleRewards holds the outcome values for a finished
 * battle.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Utils;
using Battle.Controller;

namespace Battle
{
	public class BattlePlayer : IDeserializeFromByteArray
	{
		public BattleMemberKind memberKind;
		public byte playerId;
		public byte teamID;
		public ElementType element;
		public float totalPower;
		public int towersCount;
		public string playerName;
		public short portretID;
		public int level;
		public int expAtStart;
		public Multiplayer.MultiplayerRating multiplayerRating;
		public int maxRuneCounts;
		public List<Runes.Rune> runes;
		public SkillTree.SkillTreeData skillTree;
		public BattlePlayerBonusValues battleBonusValues;

		public BattleRewards rewards;

		public BattlePlayer(byte[] packet)
		{			
			wrap (packet);
		}

		/// <summary>
		/// Builds a player without a packet; bonus values start empty, so GetRuneEffectBonus
		/// returns 0 for every type, while runes and skillTree stay null.
		/// </summary>
		public BattlePlayer(byte id, byte team, ElementType elem, string name)
		{
			playerId = id;
			teamID = team;
			element = elem;
			playerName = name;
			battleBonusValues = new BattlePlayerBonusValues ();
		}

		/// <summary>
		/// The blocks must be read in this order, because wrapPersonalData checks memberKind, which
		/// only wrapMainData sets.
		/// </summary>
		public void wrap(byte[] packet)
		{
			BigEndianByteBuffer bigIn = new BigEndianByteBuffer(packet);
			byte[] mainData = bigIn.TryReadSerializeObjectBytesArray();
			wrapMainData(mainData);
			byte[] personalData = bigIn.TryReadSerializeObjectBytesArray();
			wrapPersonalData(personalData);
			byte[] runesAndTreeArray = bigIn.TryReadSerializeObjectBytesArray();
			wrapRuneEndTreeData(runesAndTreeArray);
		}

		private void wrapMainData(byte[] mainByteArray)
		{
			if (mainByteArray == null || mainByteArray.Length == 0)
				return;
			BigEndianByteBuffer bigIn = new BigEndianByteBuffer(mainByteArray);
			memberKind = (BattleMemberKind)bigIn.ReadByte();
			playerId = bigIn.ReadByte();
			teamID = bigIn.ReadByte();
			element = (ElementType)bigIn.ReadByte();
			// The rating is its own nested block; when it is empty, multiplayerRating keeps its
			// previous value.
			byte[] ratingData = bigIn.TryReadSerializeObjectBytesArray();
			if (ratingData != null && ratingData.Length > 0)
			{
				multiplayerRating = new Multiplayer.MultiplayerRating();
				multiplayerRating.wrap(ratingData);
			}
		}

		private void wrapPersonalData(byte[] personalDataArray)
		{
			if (personalDataArray == null || personalDataArray.Length == 0)
			{
				// Only bots and the abstract force get a fallback name; any other kind keeps
				// whatever playerName already holds.
				if (memberKind == BattleMemberKind.BOT)
					playerName = LanguageManager.GetText("Guest");
				else if(memberKind == BattleMemberKind.ABSTRACT_FORCE)
					playerName = "СИЛЫ ТЬМЫ";
				return;
			}
			BigEndianByteBuffer bigIn = new BigEndianByteBuffer(personalDataArray);
			playerName	= bigIn.ReadString();
			portretID	= bigIn.ReadShort();
			level		= bigIn.ReadByte();
		}

		/// <summary>
		/// Третий байт-массив содержит руны, бонусы игрока в бою и дерево умений
		/// </summary>
		private void wrapRuneEndTreeData(byte[] runesAndTreeArray)
		{
			if (runesAndTreeArray == null || runesAndTreeArray.Length == 0)
				return;
			BigEndianByteBuffer bigIn = new BigEndianByteBuffer(runesAndTreeArray);
			maxRuneCounts = bigIn.ReadByte();
			short runesLength = bigIn.ReadShort();
			runes = new List<Runes.Rune>();
			// Every entry is read, even past the cap, so the buffer stays aligned for the bonus
			// block. With maxRuneCounts 3 and runesLength 5, five 4-byte entries are consumed and
			// only the first three are kept.
			for (int i = 0; i < runesLength; i++)
			{
				bigIn.ReadShort(); /* Skip id key */
				Runes.Rune newRune = new Runes.Rune(bigIn.ReadByte(), bigIn.ReadByte());
				if(runes.Count < maxRuneCounts)
					runes.Add(newRune);
			}

			byte[] battleBonusValuesArray = bigIn.TryReadSerializeObjectBytesArray();
			battleBonusValues = new BattlePlayerBonusValues();
			battleBonusValues.wrap(battleBonusValuesArray);
			// Далее находится дерево умений, но есть вероятность что на сервере ничего не отправилось, проверяем
			short skillTreeLength = bigIn.ReadShort();
			// When fewer bytes remain than the declared length, skillTree stays unset, and
			// BattleView then wires no skill tree for this player.
			if(bigIn.CanRead(skillTreeLength))
			{
				byte[] skillTreeArray = bigIn.ReadBytes(skillTreeLength);
				skillTree = new SkillTree.SkillTreeData(skillTreeArray);
			}
		}
	}

	/// <summary>
	/// Класс сбора информации о бонусах, которые клиент применяет в бою к игроку 
	/// </summary>
	public class BattlePlayerBonusValues : IDeserializeFromByteArray
	{
		/// <summary>
		/// One slot per rune type: slot i holds the bonus for the RuneType whose numeric value is i
		/// + 1.
		/// </summary>
		private const int RUNE_EFFECT_BONUS_ARRAY_SIZE = 7;
		private float[] _runeEffectBonus;

		public bool canUseDefenciveUltMode;

		public BattlePlayerBonusValues ()
		{
			_runeEffectBonus = new float[RUNE_EFFECT_BONUS_ARRAY_SIZE];
		}

		/// <summary>
		/// A type with value 1 reads slot 0, while value 0 or anything above 7 returns 0 instead of
		/// throwing.
		/// </summary>
		public float GetRuneEffectBonus(RuneType type)
		{
			int typeIndex = (int)type - 1;
			if (typeIndex < 0 || typeIndex >= _runeEffectBonus.Length)
				return 0;
			return _runeEffectBonus[typeIndex];
		}

		/// <summary>
		/// Expects one boolean followed by exactly seven floats, in slot order.
		/// </summary>
		public void wrap(byte[] packet)
		{
			BigEndianByteBuffer bigIn = new BigEndianByteBuffer(packet);
			canUseDefenciveUltMode = bigIn.ReadBoolean();
			for (int i = 0; i < _runeEffectBonus.Length; i++)
			{
				_runeEffectBonus[i] = bigIn.ReadFloat();
			}
		}
	}

	public class BattleRewards
	{
		public bool isWin;
		public int bonusExp;
		public byte compliteQuality;

		public Multiplayer.MultiplayerRating currentMultiplayerRating;

		public BattleRewards(bool isWin, int bonusExp)
		{
			this.isWin = isWin;
			this.bonusExp = bonusExp;
		}
	}
}
