/*
 * Keeps a player's points in one of three skill branches and builds the tooltip text for each
 * skill. Levels live in a flat array of twelve ints, three slots per stair, indexed stair * 3 +
 * skill; each subclass supplies a matching table of per-slot caps, and in all three branches the
 * caps add up to 40. A stair unlocks once the stair below holds at least 5 points, and the
 * ultimate's state depends only on the branch total (20 and 40). TryAddSkill and TryDecreaseSkill
 * keep these rules, while the constructors and Initialize methods copy raw data unchecked, which
 * is what CheckCorrect and RepairTree are for. toByteArray and the byte constructor form a
 * one-byte-per-slot round trip.
 */
#region Using Statements

using System;
using MyNetwork.ServerMessage;
using UnityEngine;
using Object = System.Object;

#endregion // Using Statements

/** 
 * Class for store actual skill leveles and process some actions with skills.
 * 
 * Avalable actions are:
 * 	increace skill level
 *  reduce skill level
 *  reset skill tree
 *  
 *  and some methods to check current tree state.
 * 
 */
namespace SkillTree
{
/// <summary>
/// Subclasses assign _maxSkillLevels in their own constructor bodies, which run after the base
/// constructor has filled the current levels.
/// </summary>
public abstract class AbstractSkillBranch : ISerializeToByteArray
{
     #region Constants

    /// <summary>
    /// Rich-text colour tags used to open requirement and rank lines; the text after them must be
    /// closed with "&lt;/color&gt;".
    /// </summary>
    protected const string GREEN_COLOR_TAG = "<color=#4be447>";
    protected const string RED_COLOR_TAG = "<color=#e94139>";

    /// <summary>
    /// Equals STAIRS_COUNT * SKILL_KINDS_IN_STAIR; a slot index is stair * 3 + skill, so stair 2
    /// skill 1 is slot 7.
    /// </summary>
    public const int SKILLS_KIND_COUNT = 12;

    public const int STAIRS_COUNT = 4;

    /// <summary>
    /// Matches the sum of every subclass's cap table, so a tree that passes CheckCorrect reaches
    /// this total only when every slot is at its cap.
    /// </summary>
    public const int TOTAL_SKILLS_LEVEL = 40;

    public const int SKILL_KINDS_IN_STAIR = 3;

    #endregion // Constants

    /// <summary>
    /// Per-slot caps, null until the subclass constructor body runs, so nothing in the base
    /// constructors may read them.
    /// </summary>
    protected int[] _maxSkillLevels;

    /// <summary>
    /// Current points per slot; every constructor allocates it with 12 entries before any data is
    /// copied in, so slots the input does not cover stay at zero.
    /// </summary>
    protected int[] _currSkillLevels;

    /// <summary>
    /// Tree name is definitly symantic informations,
    /// but we can't to distinguish tree kind with value of
    /// array by length of that. So we need some info to distinguish
    /// skill tree.
    /// </summary>
    public abstract string GetTreeName();

    public abstract SkillTreeKind GetKind();

    /// <summary>
    /// level is zero-based: 0 describes the first rank.
    /// </summary>
    public abstract string GetSkillLevelDescription(int stair, int skillIndex, int level);

    /// <summary>
    /// true returns the extra effect tied to 40 points, false the base effect tied to the 20-point
    /// ultimate state.
    /// </summary>
    public abstract string GetUltDescription(bool isFullBranchBonus);

    #region CONSTRUCTOR

    public AbstractSkillBranch()
    {
        _currSkillLevels = new int[SKILLS_KIND_COUNT];
    }

    /// <summary>
    /// Copies the ints without any cap or stair check; run CheckCorrect or RepairTree on loaded
    /// data before trusting it.
    /// </summary>
    public AbstractSkillBranch(int[] array)
    {
        _currSkillLevels = new int[SKILLS_KIND_COUNT];

        InitializeFromArray(array);
    }

    /// <summary>
    /// Reads the layout written by toByteArray, one byte per slot, again without validation.
    /// </summary>
    public AbstractSkillBranch(byte[] array)
    {
        _currSkillLevels = new int[SKILLS_KIND_COUNT];

        InitializeFromBytes(array);
    }
    
    #endregion

    /// <summary>
    /// Determines whether the tree is max upgraded。
    /// </summary>
    /// <returns><c>true</c> if this instance is max upgraded; otherwise, <c>false</c>.</returns>
    public bool IsMaxUpgraded()
    {
        return GetTotalSkills() == TOTAL_SKILLS_LEVEL;
    }

    public string GetSkillDescription(int stair, int skillIndex)
    {
        // For the ultimate (stair 4) this is -2 and only the regular branch below uses it.
        int currLevel = GetCurrLevel(stair, skillIndex);
        string description = string.Empty;

        // Stair 4 is the ultimate pseudo-stair: it shows the 20-point requirement while the
        // ultimate is locked, then the base effect, then the 40-point requirement unless the total
        // has reached 40, and finally the full-branch bonus text.
        if (stair == STAIRS_COUNT)
        {
        	description +=  GREEN_COLOR_TAG +  "Активируется при выполнении требований." + "</color>" + "\n\n";

			if (GetUltState() == SkillState.LOCK)
			{
				description += GetRequareSkillsMsg(20);
			}
			
			description  +=  GetUltDescription(false) + "\n";
			
			if (GetUltState() != SkillState.MAX_BRANCH_BONUSES)
			{
				description += "\n" + GetRequareSkillsMsg(TOTAL_SKILLS_LEVEL);
			}

			description  +=   GetUltDescription(true);
        }
        else
        {
        	// generate default decription
        	if (!StairOpen(stair))
            {
            	// The printed requirement is 5 * stair, e.g. 10 for stair 2.
            	description += GetRequareSkillsMsg(5 * stair) + "\n";
            }


            int maxLevel = GetMaxLevel(stair, skillIndex);
            // Maps the current rank to a zero-based description index: rank 0 and rank 1 both give
            // 0, so an unlearned skill shows its first rank; rank 3 gives 2.
            int positionInArray = Mathf.Clamp(currLevel - 1, 0, maxLevel);

            description += "<color=#4be447>" + "Ранг: " + currLevel + "/" + maxLevel + "</color>" + "\n";

            description += GetSkillLevelDescription(stair, skillIndex, positionInArray);

            // The next-rank preview appears only for a partly learned skill, e.g. rank 2 of 4
            // shows index 1 and previews index 2; at rank 0 the shown text already is the first
            // rank.
            if (currLevel > 0 && currLevel < maxLevel)
            {
                description += "\n\n<color=#4be447>Следующий уровень:</color>\n" + GetSkillLevelDescription(stair, skillIndex, positionInArray + 1);
            }
        }

        return description;
    }    

    #region Initializing methods

    /// <summary>
    /// Reads one decimal digit per character, so no slot can be set above 9; a non-digit makes
    /// int.Parse throw, the exception is swallowed and that slot keeps its value. Characters past
    /// the twelfth are ignored.
    /// </summary>
    public void InitializeFromString(string s)
    {
        for (int i = 0; i < _currSkillLevels.Length; i++)
        {
            try
            {
                if (i < s.Length)
                    _currSkillLevels[i] = int.Parse(s[i].ToString());
            }
            catch (Exception e) {}
        }
    }

    /// <summary>
    /// Copies up to 12 bytes (0–255 each); longer input is cut and shorter input leaves the later
    /// slots as they were.
    /// </summary>
    public void InitializeFromBytes(byte[] bytes)
    {
        for (int i = 0; i < _currSkillLevels.Length; i++)
        {
            if (i < bytes.Length)
                _currSkillLevels[i] = bytes[i];
        }
    }
    
    /// <summary>
    /// Same copy rule as InitializeFromBytes; ints may be negative or above the cap, nothing is
    /// clamped.
    /// </summary>
    public void InitializeFromArray(int[] array)
    {
        for (int i = 0; i < _currSkillLevels.Length; i++)
        {
            if (i < array.Length)
                _currSkillLevels[i] = array[i];
        }
    }

    #endregion // Initializing methods

    #region Check for mistakes

    /// <summary>
    /// Returns the internal array itself, so changes made by the caller alter this branch.
    /// </summary>
    public int[] GetSkillsArray()
    {
        return _currSkillLevels;
    }

    /// <summary>
    /// Valid means every slot is within its cap and no slot on a locked stair holds points; a
    /// negative level passes both tests.
    /// </summary>
    public bool CheckCorrect()
    {
        for (int i = 0; i < SKILLS_KIND_COUNT; i++)
        {
            if (_currSkillLevels[i] > _maxSkillLevels[i])
                return false;

            // Integer division groups slots 0–2, 3–5, 6–8 and 9–11 into stairs 0–3.
            int stair = i / SKILL_KINDS_IN_STAIR;

            if (_currSkillLevels[i] > 0 && !StairOpen(stair))
                return false;
        }

        return true;
    }    

    #endregion // Check for mistakes

    /// <summary>
    /// Runs up to five repair passes, checking validity after each and logging each try; if the
    /// tree is still invalid after the fifth, every slot is reset to zero.
    /// </summary>
    public void RepairTree()
    {
        int tryParam = 0;
        bool treeCorrect = false;

        while (tryParam < 5 && !treeCorrect)
        {
            TryRepairTree();
            treeCorrect = CheckCorrect();

            Debug.Log("Tree repaired, try = " + tryParam + ", success = " + treeCorrect);
            tryParam++;
        }

        if (!treeCorrect)
        {
            ClearBranch();
        }
    }    

    #region Access methods

    /// <summary>
    /// Adds one point only when both indexes are in range, the stair is open and the slot is below
    /// its cap; otherwise returns false with no change. E.g. Attack stair 2 skill 1 is slot 7 with
    /// cap 1, so it accepts a single point.
    /// </summary>
    public bool TryAddSkill(int stairIndex, int skillIndex)
    {
        if (stairIndex < 0 || stairIndex >= STAIRS_COUNT)
            return false;

        if (skillIndex < 0 || skillIndex >= SKILL_KINDS_IN_STAIR)
            return false;

        int arrayCoord = stairIndex * SKILL_KINDS_IN_STAIR + skillIndex;
        
        if (StairOpen(stairIndex) && _currSkillLevels[arrayCoord] < _maxSkillLevels[arrayCoord])
        {
            _currSkillLevels[arrayCoord]++;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Removing a point can drop a lower stair below 5 and lock the stairs above, hence the repair.
    /// E.g. stair 0 at 5 points and stair 1 at 2: taking a stair-0 point locks stair 1, RepairTree
    /// zeroes its 2 points, and the method still returns true.
    /// </summary>
    public bool TryDecreaseSkill(int stairIndex, int skillIndex)
    {
        if (stairIndex < 0 || stairIndex >= STAIRS_COUNT)
            return false;

        if (skillIndex < 0 || skillIndex >= SKILL_KINDS_IN_STAIR)
            return false;

        int arrayCoord = stairIndex * SKILL_KINDS_IN_STAIR + skillIndex;
        // A slot already at zero returns false and triggers no repair.
        if (_currSkillLevels[arrayCoord] > 0)
        {
            _currSkillLevels[arrayCoord]--;

            if (!CheckCorrect())
                RepairTree();

            return true;
        }

        return false;
    }

    /// <summary>
    /// Clears the branch if level up!!! must be called.
    /// </summary>
    public void ClearBranch()
    {
        // Also the fallback RepairTree uses when five passes do not yield a valid tree.
        for (int i = 0; i < _currSkillLevels.Length; i++)
        {
            _currSkillLevels[i] = 0;
        }
    }

    /// <summary>
    /// Gets the total skills in skill tree
    /// </summary>    
    public int GetTotalSkills()
    {
        int total = 0;

        for (int i = 0; i < _currSkillLevels.Length; i++)
        {
            total += _currSkillLevels[i];
        }

        return total;
    }

    /// <summary>
    /// Returns -1 for a bad index or missing array; StairOpen compares the sum against 5.
    /// </summary>
    public int GetSkillsInStair(int stairIndex)
    {
        if (_currSkillLevels == null || stairIndex < 0 || stairIndex >= STAIRS_COUNT)
            return -1;

        int position = stairIndex * SKILL_KINDS_IN_STAIR;

        return _currSkillLevels[position]
                + _currSkillLevels[position + 1]
                + _currSkillLevels[position + 2];
    }

    /// <summary>
    /// Sum of a stair's three caps, e.g. 11 for Attack stair 0 (3 + 4 + 4); -1 before the caps are
    /// set or for a bad index.
    /// </summary>
    public int MaxSkillsInStair(int stairIndex)
    {
        if (_maxSkillLevels == null || stairIndex < 0 || stairIndex >= STAIRS_COUNT)
            return -1;

         int position = stairIndex * SKILL_KINDS_IN_STAIR;

        return _maxSkillLevels[position]
                + _maxSkillLevels[position + 1]
                + _maxSkillLevels[position + 2];
    }

    /// <summary>
    /// True when a stair holds every point it can; the subclasses use it to apply the 1.2
    /// multiplier. Negative indexes count as maxed, indexes from 4 up as not.
    /// </summary>
    public bool StairMaxUpgraded(int stairIndex)
    {
        if (stairIndex < 0)
            return true;

        if (stairIndex >= STAIRS_COUNT)
            return false;

        return GetSkillsInStair(stairIndex) == MaxSkillsInStair(stairIndex);
    }

    /// <summary>
    /// Decided by the branch total alone: 40 or more gives MAX_BRANCH_BONUSES, 20 to 39 (5 *
    /// STAIRS_COUNT) gives MAX, below 20 LOCK; e.g. 27 points is MAX.
    /// </summary>
    public SkillState GetUltState()
    {
    	if (GetTotalSkills() >= TOTAL_SKILLS_LEVEL)
    	{
    		return SkillState.MAX_BRANCH_BONUSES;
    	}

    	if (GetTotalSkills() >= 5*STAIRS_COUNT)
    	{
    		return SkillState.MAX;
    	}

    	return SkillState.LOCK;
    }

    /// <summary>
    /// Stair 0 and negative indexes are always open; stair n opens when stair n - 1 holds at least
    /// 5 points. Stair 4, the ultimate, opens when stair 3 holds 5; anything above 4 is closed.
    /// </summary>
    public bool StairOpen(int stairIndex)
    {
    	if (stairIndex <= 0)
    		return true;

    	if (stairIndex > STAIRS_COUNT)
    		return false;

        return GetSkillsInStair(stairIndex - 1) >= 5;
    }

    /// <summary>
    /// skillIndex is not consulted; the answer is StairOpen for the stair, with stair 0 always
    /// true.
    /// </summary>
    public bool CanUpgrade(int stairIndex, int skillIndex)
    {
    	if (stairIndex == 0)
            return true;

    	return StairOpen(stairIndex);
    }


    /// <summary>
    /// Returns -2 for a bad stair or missing array and -1 for a bad skill index, so callers can
    /// tell which index was rejected.
    /// </summary>
    public int GetCurrLevel(int stairIndex, int skillIndex)
    {
        if (_currSkillLevels == null || stairIndex < 0 || stairIndex >= STAIRS_COUNT)
            return -2;

        if (skillIndex < 0 || skillIndex >= SKILL_KINDS_IN_STAIR)
            return -1;

        return _currSkillLevels[stairIndex * SKILL_KINDS_IN_STAIR + skillIndex];
    }


    /// <summary>
    /// Same -2 and -1 codes as GetCurrLevel, read from the cap table.
    /// </summary>
    public int GetMaxLevel(int stairIndex, int skillIndex)
    {
        if (_maxSkillLevels == null || stairIndex < 0 || stairIndex >= STAIRS_COUNT)
            return -2;

        if (skillIndex < 0 || skillIndex >= SKILL_KINDS_IN_STAIR)
            return -1;

        return _maxSkillLevels[stairIndex * SKILL_KINDS_IN_STAIR + skillIndex];
    }

    #endregion // Access methods

    #region ISerializeToByteArray

    /// <summary>
    /// One byte per slot in slot order; the cast keeps only values 0–255 unchanged.
    /// </summary>
    public byte[] toByteArray()
    {
        byte[] bytes = new byte[_currSkillLevels.Length];
        for (int i = 0; i < bytes.Length; i++)
        {
            bytes[i] = (byte)_currSkillLevels[i];
        }

        return bytes;
    }

    #endregion // ISerializeToByteArray

    /// <summary>
    /// Picks how many decimals to show: a fractional part under 0.1 gives f0, a first decimal whose
    /// remainder is 0.1 or more gives f2, otherwise f1. E.g. 0.25 has remainder 0.5, so f2 gives
    /// 0.25; 0.5 has remainder 0, so f1 gives 0.5; 1.0 gives f0, so 1. Formatting follows the
    /// current culture, and a stair bonus wraps the number in green at size 28.
    /// </summary>
    protected string PrepareSkillValue(float value, bool isMaxStairBonus)
    {
        string format = "f";

        float decimalPart = value - (int)value;
        if (decimalPart >= 0.1f)
        {
            float fraction = 10f * decimalPart - (int)(10f * decimalPart);
            if (fraction >= 0.1f)
            {
                format = "f2";
            }
            else
            {
                format = "f1";
            }
        }
        else
        {
            format = "f0";
        }

        string rett = value.ToString(format);
        if (isMaxStairBonus)
        {
            rett = "<color=#4be447><size=28>" + rett + "</size></color>";
        }

        return rett;
    }

   	#region Private Methods
   		
   		/// <summary>
   		/// One pass in slot order: clamp to the cap, then zero the slot if its stair is locked.
   		/// Because lower stairs are handled first, a stair zeroed here is already empty when the
   		/// stairs above test it.
   		/// </summary>
   		private void TryRepairTree()
   		{
   			for (int i = 0; i < SKILLS_KIND_COUNT; ++i )
   			{
   				if (_currSkillLevels[i] > _maxSkillLevels[i])
   				{
   					_currSkillLevels[i] = _maxSkillLevels[i];
   				}

   				int stair = i/SKILL_KINDS_IN_STAIR;
   				if (stair > 0 && !StairOpen(stair))
   				{
   					_currSkillLevels[i] = 0;
   				}
   			}
   		}
   		
   	#endregion // Private Methods
   		
   	#region Content method
   		
  
   		/// <summary>
   		/// Builds a red line with the point count inserted and a trailing newline, e.g. 20 for the
   		/// locked ultimate.
   		/// </summary>
   		private string GetRequareSkillsMsg(int requarePoints)
   		{
   			string requarePointsInThisBrunch = "Требуется {0} очков в этой ветке.";
            return RED_COLOR_TAG + string.Format(requarePointsInThisBrunch, requarePoints) + "</color>" + "\n"; 
   		}
   		
   	#endregion // Content method
}

/// <summary>
/// Offensive branch; its caps sum to 11, 10, 9 and 10 per stair, 40 in all, and every constructor
/// sets the same table.
/// </summary>
public class AttackSkillBranch : AbstractSkillBranch
{
    public AttackSkillBranch()
    {
        _maxSkillLevels = new int [] {
            3, 4, 4,
            3, 3, 4,
            4, 1, 4,
            3, 3, 4
        };
    }

    public AttackSkillBranch(int[] array) : base(array)
    {
        _maxSkillLevels = new int [] {
            3, 4, 4,
            3, 3, 4,
            4, 1, 4,
            3, 3, 4
        };
    }

    public AttackSkillBranch(byte[] array) : base(array)
    {
        _maxSkillLevels = new int [] {
            3, 4, 4,
            3, 3, 4,
            4, 1, 4,
            3, 3, 4
        };
    }

    /// <summary>
    /// Fills the slot's template with base value × bonusCoef, where bonusCoef is level + 1, times
    /// 1.2 when the whole stair is spent. E.g. slot 0 at level 2 gives 4 × 3 = 12, or 4 × 3 × 1.2
    /// with the stair maxed.
    /// </summary>
    public override string GetSkillLevelDescription(int stair, int skillIndex, int level)
    {
        int realIndex = stair * SKILL_KINDS_IN_STAIR + skillIndex;
        string retText = GetDefaultDescription(realIndex);

        // Indexes outside 0–11 have no template and get a plain "level N" text.
        if (retText == null)
            return "level " + level;

        const float nextStairBonus = 1.2f;

        string mess = null;
        bool isMaxStairBonus = this.StairMaxUpgraded(stair);
        float bonusCoef = (level + 1) * (isMaxStairBonus ? nextStairBonus : 1f);
		
        switch (realIndex)
        {
            case 0: mess = string.Format(retText, PrepareSkillValue (4f * bonusCoef, isMaxStairBonus)); break;
            // Slot 1's template has two placeholders, so it receives two values.
            case 1: mess = string.Format(retText, PrepareSkillValue (1f * bonusCoef, isMaxStairBonus), PrepareSkillValue(2f * bonusCoef, isMaxStairBonus)); break;
            case 2: mess = string.Format(retText, PrepareSkillValue (10f * bonusCoef, isMaxStairBonus)); break;
            case 3: mess = string.Format(retText, PrepareSkillValue (10f * bonusCoef, isMaxStairBonus)); break;
            case 4: mess = string.Format(retText, PrepareSkillValue (4f * bonusCoef, isMaxStairBonus)); break;
            case 5: mess = string.Format(retText, PrepareSkillValue (0.25f * bonusCoef, isMaxStairBonus)); break;
            case 6: mess = string.Format(retText, PrepareSkillValue (10f * bonusCoef, isMaxStairBonus)); break;
            case 7: mess = string.Format(retText, PrepareSkillValue (10f * bonusCoef, isMaxStairBonus)); break;
            case 8: mess = string.Format(retText, PrepareSkillValue (5f * bonusCoef, isMaxStairBonus)); break;
            case 9: mess = string.Format(retText, PrepareSkillValue (10f * bonusCoef, isMaxStairBonus)); break;
            case 10: mess = string.Format(retText, PrepareSkillValue (10f * bonusCoef, isMaxStairBonus)); break;
            case 11: mess = string.Format(retText, PrepareSkillValue (5f * bonusCoef, isMaxStairBonus)); break;
            
            default : return null;
        }

        return mess;
    }

    public override SkillTreeKind GetKind()
    {
        return SkillTreeKind.ATTACK;
    }

    public override string GetTreeName()
    {
        return "Offencive";
    }

    /// <summary>
    /// Placeholder count in each template must match the arguments passed in
    /// GetSkillLevelDescription.
    /// </summary>
    private string GetDefaultDescription(int realIndex)
    {
        switch ( realIndex)
        {
            case 0: return "Элементали наносят на {0}% урона больше по стреляющим башням.";
            case 1: return "Повышает максимальную вместимость зданий на {0} и начальное кол-во энергии на {1} на старте игры.";
            case 2: return "Уменьшает скорость улучшения и трансформации зданий на {0}%.";
            case 3: return "Элементали игнорируют {0}% брони у стреляющих башен.";
            case 4: return "Повышает скорость восстановления энергии в зданиях на {0}%.";
            case 5: return "Повышает броню зданий на {0}.";
            case 6: return "Уменьшает стоимость улучшения здания на {0}%.";
            case 7: return "Когда враг захватывает ваше здание, оставшиеся силы врага получают урон, равный {0}% от кол-ва накопленной энергии за время вашего контроля.";
            case 8: return "Увеличивает скорость передвижения элементалей на {0}%.";
            case 9: return "После повышения уровня дом мгновенно восстанавливает {0}% от максимума энергии. Восстанавливает только до значения вместимости.";
            case 10: return "Если ваш отряд захватывает здание, он восстанавливает {0}% своих потерь в захвате.";
            case 11: return "Увеличивает максимальную вместимость здания на {0}%.";
            default: return null;
        }
    }

    public override string GetUltDescription(bool isFullBranchBonus)
    {
    	if (isFullBranchBonus)
    	{
    		return "Повышает скорость восстановления энергии в зданиях на 20%";
    	}

    	return "Стреляющие башни и алтари начинают восстанавливать энергию.";
    }
}

/// <summary>
/// Defensive branch; its caps sum to 11, 11, 9 and 9 per stair, 40 in all.
/// </summary>
public class DefenciveSkillBranch : AbstractSkillBranch
{
    public DefenciveSkillBranch()
    {
        _maxSkillLevels = new int [] {
            4, 3, 4,
            4, 4, 3,
            4, 1, 4,
            3, 3, 3
        };
    }

    public DefenciveSkillBranch(int[] array) : base(array)
    {
        _maxSkillLevels = new int [] {
            4, 3, 4,
            4, 4, 3,
            4, 1, 4,
            3, 3, 3
        };
    }

    public DefenciveSkillBranch(byte[] array) : base(array)
    {
        _maxSkillLevels = new int [] {
            4, 3, 4,
            4, 4, 3,
            4, 1, 4,
            3, 3, 3
        };
    }

    /// <summary>
    /// Same scheme as the offensive branch with its own base values; slot 1 fills both placeholders
    /// with 10 × bonusCoef.
    /// </summary>
    public override string GetSkillLevelDescription(int stair, int skillIndex, int level)
    {
        int realIndex = stair * SKILL_KINDS_IN_STAIR + skillIndex;
        string retText = GetDefaultDescription(realIndex);

        if (retText == null)
            return "level " + level;

        const float nextStairBonus = 1.2f;

        string mess = null;
        bool isMaxStairBonus = this.StairMaxUpgraded(stair);
        float bonusCoef = (level + 1) * (isMaxStairBonus ? nextStairBonus : 1f);

        switch (realIndex)
        {
            case 0: mess = string.Format(retText, PrepareSkillValue (5f * bonusCoef, isMaxStairBonus)); break;
            case 1: mess = string.Format(retText, PrepareSkillValue (10f * bonusCoef, isMaxStairBonus), PrepareSkillValue(10f * bonusCoef, isMaxStairBonus)); break;
            case 2: mess = string.Format(retText, PrepareSkillValue (0.25f * bonusCoef, isMaxStairBonus)); break;
            case 3: mess = string.Format(retText, PrepareSkillValue (0.50f * bonusCoef, isMaxStairBonus)); break;
            case 4: mess = string.Format(retText, PrepareSkillValue (5f * bonusCoef, isMaxStairBonus)); break;
            case 5: mess = string.Format(retText, PrepareSkillValue (1f * bonusCoef, isMaxStairBonus)); break;
            case 6: mess = string.Format(retText, PrepareSkillValue (10f * bonusCoef, isMaxStairBonus)); break;
            case 7: mess = string.Format(retText, PrepareSkillValue (25f * bonusCoef, isMaxStairBonus)); break;
            case 8: mess = string.Format(retText, PrepareSkillValue (25f * bonusCoef, isMaxStairBonus)); break;
            case 9: mess = string.Format(retText, PrepareSkillValue (10f * bonusCoef, isMaxStairBonus)); break;
            case 10: mess = string.Format(retText, PrepareSkillValue (10f * bonusCoef, isMaxStairBonus)); break;
            case 11: mess = string.Format(retText, PrepareSkillValue (10f * bonusCoef, isMaxStairBonus)); break;
            
            default : return null;
        }

        return mess;
    }

    public override string GetTreeName()
    {
        return "Defencive";
    }

    public override SkillTreeKind GetKind()
    {
        return SkillTreeKind.DEFENCIVE;
    }

    private string GetDefaultDescription(int realIndex)
    {
        switch ( realIndex)
        {
            case 0: return "Уменьшает получаемый стреляющими башнями урон на {0}%.";
            case 1: return "Увеличивает дальность стреляющих башен на {0}%,но повышает базовую стоимость выстрела на {1}%.";
            case 2: return "Увеличивает базовый урон и стоимость выстрела на {0}.";
            case 3: return "Увеличивает защиту стреляющих башен на {0}.";
            case 4: return "Уменьшает интервал между выстрелами на {0}%.";
            case 5: return "Использует {0}% от текущей энергии в башне для нанесения дополнительного урона, равного кол-ву использованной энергии.";
            case 6: return "{0}% нанесенного лишнего урона возвращается в башню в виде энергии.";
            case 7: return "С вероятностью {0}% не потратит энергию на выстрел.";
            case 8: return "Каждый третий выстрел по одной и той же цели наносит дополнительно {0}% урона.";
            case 9: return "Увеличивает дальность стреляющей башни на {0}%.";
            case 10: return "Снижает базовую стоимость выстрела на {0}%.";
            case 11: return "С вероятностью {0}% сработает критическое попадание, которое нанесет +100% урона.";
            default: return null;
        }
    }

    public override string GetUltDescription(bool isFullBranchBonus)
    {
    	if (isFullBranchBonus)
    	{
    		return "Выстрел с неограниченной дальностью больше не увеличивает базовую стоимость выстрела.";
    	}

    	return "Вы можете активировать у стреляющей башни режим неограниченной дальности. Базовая стоимость выстрела в таком режиме увеличивается в 2 раза.";
    }
}

/// <summary>
/// Rune branch; its caps sum to 12, 10, 9 and 9 per stair, 40 in all.
/// </summary>
public class RuneSkillBranch : AbstractSkillBranch
{
    public RuneSkillBranch()
    {
        _maxSkillLevels = new int [] {
            4, 4, 4,
            3, 4, 3,
            4, 1, 4,
            3, 3, 3
        };
    }

    public RuneSkillBranch(int[] array) : base(array)
    {
        _maxSkillLevels = new int [] {
            4, 4, 4,
            3, 4, 3,
            4, 1, 4,
            3, 3, 3
        };
    }

    public RuneSkillBranch(byte[] array) : base(array)
    {
        _maxSkillLevels = new int [] {
            4, 4, 4,
            3, 4, 3,
            4, 1, 4,
            3, 3, 3
        };
    }

    /// <summary>
    /// Same scheme; slot 9 has two placeholders, filled with 7 × and 10 × bonusCoef.
    /// </summary>
    public override string GetSkillLevelDescription(int stair, int skillIndex, int level)
    {
        int realIndex = stair * SKILL_KINDS_IN_STAIR + skillIndex;
        string retText = GetDefaultDescription(realIndex);
        if (retText == null)
            return "level " + level;

        const float nextStairBonus = 1.2f;

        string mess = null;
        bool isMaxStairBonus = this.StairMaxUpgraded(stair);
        float bonusCoef = (level + 1)  * (isMaxStairBonus ? nextStairBonus : 1f);


        switch (realIndex)
        {
            case 0: mess = string.Format(retText, PrepareSkillValue (5f * bonusCoef, isMaxStairBonus)); break;
            case 1: mess = string.Format(retText, PrepareSkillValue (10f * bonusCoef, isMaxStairBonus)); break;
            case 2: mess = string.Format(retText, PrepareSkillValue (7f * bonusCoef, isMaxStairBonus)); break;
            case 3: mess = string.Format(retText, PrepareSkillValue (8f * bonusCoef, isMaxStairBonus)); break;
            case 4: mess = string.Format(retText, PrepareSkillValue (5f * bonusCoef, isMaxStairBonus)); break;
            case 5: mess = string.Format(retText, PrepareSkillValue (10f * bonusCoef, isMaxStairBonus)); break;
            case 6: mess = string.Format(retText, PrepareSkillValue (8f * bonusCoef, isMaxStairBonus)); break;
            case 7: mess = string.Format(retText, PrepareSkillValue (25f * bonusCoef, isMaxStairBonus)); break;
            case 8: mess = string.Format(retText, PrepareSkillValue (5f * bonusCoef, isMaxStairBonus)); break;
            case 9: mess = string.Format(retText, PrepareSkillValue (7f * bonusCoef, isMaxStairBonus), PrepareSkillValue(10f * bonusCoef, isMaxStairBonus)); break;
            case 10: mess = string.Format(retText, PrepareSkillValue (10f * bonusCoef, isMaxStairBonus)); break;
            case 11: mess = string.Format(retText, PrepareSkillValue (10f * bonusCoef, isMaxStairBonus)); break;
            
            default : return null;
        }

        return mess;
    }

    public override string GetTreeName()
    {
        return "Rune";
    }

    private string GetDefaultDescription(int realIndex)
    {
        switch ( realIndex)
        {
            case 0: return "Увеличивает бонус от рун атаки на {0}%.";
            case 1: return "Уменьшает время защиты зданий после применения рун, наносящих урон, на {0}%.";
            case 2: return "Увеличивает бонус от рун защиты на {0}%.";
            case 3: return "Уменьшает время создания руны алтарем на {0}%.";
            case 4: return "Увеличивает шанс выпадения руны при добивании башней элементаля на {0}%.";
            case 5: return "Увеличивает бонус от рун восстановления на {0}%.";
            case 6: return "Увеличивает эффективность руны нанесения урона на {0}%.";
            case 7: return "{0}% всей преобразованной алтарем энергии накапливается в виде пассивного барьера, поглощающего урон во время защиты.";
            case 8: return "Увеличивает бонус от руны скорости атаки на {0}%.";
            case 9: return "Уменьшает время создания руны алтарем на {0}%, но увеличивает кол-во потребляемой энергии на {1}%.";
            case 10: return "Увеличивает вероятность разрушения дополнительного уровня здания руной разрушения на {0}%.";
            case 11: return "Руна создания с {0}% шансом может создать дополнительную руну.";
            default: return null;
        }
    }

    public override string GetUltDescription(bool isFullBranchBonus)
    {
    	if (isFullBranchBonus)
    	{
    		return "С вероятностью 25% алтарь создаст руну 3 уровня.";
    	}

    	return "Увеличивает уровень создаваемых алтарем рун до 2.";
    }

    public override SkillTreeKind GetKind()
    {
        return SkillTreeKind.RUNE;
    }
}
}
