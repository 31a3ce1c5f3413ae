/*
 * Shows one skill tree tab with a lock marker, a free-points warning, a count text for the attack,
 * rune and defensive branches, and a circle whose material receives each branch's share as ratios
 * and colors. Awake gives the circle its own material copy, marks the tab unlocked and adds a
 * pointer-click trigger that calls OnClick. SetValues and SetLock both end in UpdateCircleColors,
 * which redraws from the stored counts and lock flag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using SkillTree;

public class SkillTreeTabUI : OnClickedUIBehavion
{
    [SerializeField]
    private Color[] _branchColors;

    [SerializeField]
    private RawImage _imageCircleSkills = null;

    [SerializeField]
    private Text _skillsDistributionText = null;

    [SerializeField]
    private GameObject _isLockImage;

    [SerializeField]
    private GameObject _warningFreeSkills;

    private Material _centralCircleMaterial;

    public byte index { get; private set; }
    public bool isLock { get; private set; }

    private int _attackSkills;
    private int _runeSkills;
    private int _defenciveSkills;

    public void Initialize(byte index)
    {
        this.index = index;
    }

    public void SetSkillsCount(SkillTreeData data)
    {
        // Free points are the player's available points minus those spent in the three branches,
        // e.g. 10 available with 7 spent gives 3, which shows the warning.
        SetValues(data.attackTree.GetTotalSkills(), data.runeTree.GetTotalSkills(), data.defenciveTree.GetTotalSkills(), PlayerManager.Instance.GetAvailableSkillPoints() - data.GetTotalSkills());
    }

    public void SetValues(int attackSkills, int runeSkills, int defenciveSkills, int freeSkills)
    {
        _attackSkills = attackSkills;
        _runeSkills = runeSkills;
        _defenciveSkills = defenciveSkills;

        if (_skillsDistributionText != null)
        {
            _skillsDistributionText.text = attackSkills + " / " + runeSkills + " / " + defenciveSkills;
        }

        if(_warningFreeSkills != null)
        {
            // A zero or negative count hides the warning.
            _warningFreeSkills.SetActive(freeSkills > 0);
        }

        UpdateCircleColors();
    }

    public void SetSelected(bool value)
    {
    }

    public void SetLock(bool value)
    {
        isLock = value;
        UpdateCircleColors();
    }

    void UpdateCircleColors()
    {
        if (_isLockImage != null)
        {
            _isLockImage.gameObject.SetActive(isLock);
        }

        int total = _attackSkills + _runeSkills + _defenciveSkills;
        if (_centralCircleMaterial == null)
        {
            return;
        }

        // A lock overrides the counts and fills the whole circle with gray. With no skills at all,
        // the circle is white instead.
        if (isLock)
        {
            _centralCircleMaterial.SetFloat("_Ratio1", 1f);
            _centralCircleMaterial.SetColor("_Color0", Color.gray);
        }
        else if (total == 0)
        {
            _centralCircleMaterial.SetFloat("_Ratio1", 1f);
            _centralCircleMaterial.SetColor("_Color0", Color.white);
        }
        else
        {
            // The ratios are written as cumulative thresholds. Counts of 2, 1 and 1 give a total
            // of 4, so _Ratio1 is 0.5 and _Ratio2 is 0.75, which leaves the last quarter to the
            // third color.
            float ratio1 = (float)_attackSkills / total;
            float ratio2 = (float)_runeSkills / total;
            float ratio3 = (float)_defenciveSkills / total;

            _centralCircleMaterial.SetFloat("_Ratio1", ratio1);
            _centralCircleMaterial.SetFloat("_Ratio2", ratio1 + ratio2);

            // _branchColors needs at least three entries, or this indexing throws.
            _centralCircleMaterial.SetColor("_Color0", _branchColors[0]);
            _centralCircleMaterial.SetColor("_Color1", _branchColors[1]);
            _centralCircleMaterial.SetColor("_Color2", _branchColors[2]);
        }
    }

    void Awake()
    {
        if (_imageCircleSkills != null)
        {
            // Copies the material so this tab's ratios and colors don't change other images that
            // share the original.
            _centralCircleMaterial = Instantiate(_imageCircleSkills.material);
            _imageCircleSkills.material = _centralCircleMaterial;
        }

        SetLock(false);

        EventTrigger trigger = gameObject.AddComponent<EventTrigger>();

        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerClick;

        entry.callback.AddListener((eventData) => { OnClick(); });

        trigger.triggers.Add(entry);
    }
}
