/*
 * Holds a skill tree as three branches (attack, rune and defencive) plus a free-skill counter,
 * with queries that pick a branch by SkillTreeKind, a branch-by-branch copy and a byte encoding.
 * toByteArray writes each branch as a short length followed by its bytes, in attack, rune,
 * defencive order. wrap reads the three back in that same order, so the two must change together.
 * freeSkillsCount is neither written to the bytes nor carried over by Copy.
 */
namespace SkillTree {
public class SkillTreeData : ISerializeToByteArray, IDeserializeFromByteArray {

	public AttackSkillBranch attackTree;
	public RuneSkillBranch runeTree;
	public DefenciveSkillBranch defenciveTree;

	public int freeSkillsCount;

//////////////////////////////// PUBLIC FUNCTIONS /////////////////////////////////////
	public SkillTreeData (AttackSkillBranch attackTree, RuneSkillBranch runeTree, DefenciveSkillBranch defenciveTree) {
		this.attackTree = attackTree;
		this.runeTree = runeTree;
		this.defenciveTree = defenciveTree;
	}

	/// <summary>
	/// Delegates to wrap, so a null or empty array gives a tree of three fresh, empty branches.
	/// </summary>
	public SkillTreeData (byte[] bytes) {
		wrap (bytes);
	}

	public void ClearTree () {
		attackTree.ClearBranch ();
		runeTree.ClearBranch ();
		defenciveTree.ClearBranch ();
	}

	public int GetBranchSkillsCount (SkillTreeKind kind) {
		switch(kind) {
		case SkillTreeKind.ATTACK:
			return attackTree.GetTotalSkills();
		case SkillTreeKind.RUNE:
			return runeTree.GetTotalSkills();
		case SkillTreeKind.DEFENCIVE:
			return defenciveTree.GetTotalSkills();
		// Unknown kinds count as zero skills rather than throwing.
		default:
			return 0;
		}
	}

	public int GetTotalSkills () {
		return attackTree.GetTotalSkills () + runeTree.GetTotalSkills () + defenciveTree.GetTotalSkills ();
	}

	/// <summary>
	/// Each new branch is built from its source branch's skills array. The free-skill counter of
	/// the copy starts at zero.
	/// </summary>
	public SkillTreeData Copy () {
		AttackSkillBranch attackCopy = new AttackSkillBranch(this.attackTree.GetSkillsArray());
		RuneSkillBranch runeCopy = new RuneSkillBranch(this.runeTree.GetSkillsArray());
		DefenciveSkillBranch defenciveCopy = new DefenciveSkillBranch(this.defenciveTree.GetSkillsArray());
		SkillTreeData copy = new SkillTreeData(attackCopy, runeCopy, defenciveCopy);
		return copy;
	}

	public AbstractSkillBranch GetSkillTree (SkillTreeKind kind) {
		switch (kind) {
		case SkillTreeKind.ATTACK:
			return attackTree;
		case SkillTreeKind.RUNE:
			return runeTree;
		case SkillTreeKind.DEFENCIVE:
			return defenciveTree;
		// Callers must handle null for an unrecognised kind.
		default:
			return null;
		}
	}
//////////////////////////////// ISerializeToByteArray DATA /////////////////////////////////////
	
	public byte[] toByteArray () {
		byte[] attackBytes = attackTree.toByteArray ();
		byte[] runeBytes = runeTree.toByteArray ();
		byte[] defenciveBytes = defenciveTree.toByteArray ();

		Utils.BigEndianByteBuffer buffer = new Utils.BigEndianByteBuffer ();
		// Each length is written as a short, so a branch's bytes must fit in that range to read
		// back correctly.
		buffer.WriteShort (attackBytes.Length);
		buffer.WriteBytes (attackBytes);
		buffer.WriteShort (runeBytes.Length);
		buffer.WriteBytes (runeBytes);
		buffer.WriteShort (defenciveBytes.Length);
		buffer.WriteBytes (defenciveBytes);

		return buffer.ToArray ();
	}

	public bool CheckCorrect () {
		// The null checks come first so that no branch's CheckCorrect is called on a missing
		// branch.
		if (attackTree == null || runeTree == null || defenciveTree == null) {
			return false;
		}

		return attackTree.CheckCorrect () && runeTree.CheckCorrect () && defenciveTree.CheckCorrect ();
	}

//////////////////////////////// IDeserializeToByteArray DATA /////////////////////////////////////
	public void wrap (byte[] packet) {
		// The branches are replaced before the packet is inspected, so any earlier data is dropped
		// even when the packet is empty.
		attackTree = new AttackSkillBranch ();
		runeTree = new RuneSkillBranch();
		defenciveTree = new DefenciveSkillBranch ();

		if (packet == null || packet.Length == 0) {
			return;
		}

		Utils.BigEndianByteBuffer buffer = new Utils.BigEndianByteBuffer (packet);
		// Reads happen in the same attack, rune, defencive order that toByteArray writes.
		byte[] attackBytes = buffer.TryReadSerializeObjectBytesArray();
		byte[] runeBytes = buffer.TryReadSerializeObjectBytesArray();
		byte[] defenciveBytes = buffer.TryReadSerializeObjectBytesArray();

		attackTree.InitializeFromBytes (attackBytes);
		runeTree.InitializeFromBytes (runeBytes);
		defenciveTree.InitializeFromBytes (defenciveBytes);
	}
}

}
