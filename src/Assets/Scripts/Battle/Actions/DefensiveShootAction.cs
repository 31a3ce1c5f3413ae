/// <summary>
/// Battle action for a tower shooting at a squad. The constructor sets the shooter and target, and
/// SetBulletValues fills in bullet ID, element, damage, speed and flags, with flags defaulting to
/// zero.
/// </summary>
public class DefensiveShootAction : BattleAction
{
    public int bulletID;
    public ElementType element;

    public byte towerID;
    public int squadID;
    public float damage;
    public float speed;

    public byte flags;

    public DefensiveShootAction(float battleTime, byte towerID, int squadID)
        : base(battleTime)
    {
        this.towerID = towerID;
        this.squadID = squadID;
    }
    public void SetBulletValues(int bulletID, ElementType element, float damage, float speed, byte flags = 0)
    {
        this.bulletID = bulletID;
        this.element = element;
        this.damage = damage;
        this.speed = speed;
        this.flags = flags;
    }
}
