/*
 * Splits one power bar among the players with positive power, using shader properties on the bar's
 * material, and places a power-count label over each segment. UpdatePowerBar takes each player's
 * share of the total power and raises small shares to a minimum, scaling the rest down to fit. It
 * then eases from the previous frame's shares and writes cumulative boundaries into the material.
 * SetColors sets each segment's colour by element. Start caches the material, width and label
 * transforms, and UpdatePowerBar returns early until the material is cached.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Battle;

public class ElementsPowerBarUI : CachedRectTransform 
{
    /// <summary>
    /// Smallest share a visible segment gets, so a very weak player still shows a segment.
    /// </summary>
    private const float MIN_POWER_RATIO = 0.08f;
    /// <summary>
    /// Left offset where the first segment starts; together with the 0.74 scale used below,
    /// segments cover 0.13 to 0.87 of the bar.
    /// </summary>
    private const float RESERVED_BORDERS = 0.13f;

    [SerializeField]
    private Text[] _powerCountTexts;
    [SerializeField]
    private RawImage _powerBarImage;
    private Material _powerBarMat;
    private float _width;
    private RectTransform[] _textsRectTransform;
    private ElementType[] _partsColor;
    private List<float> _lastRatioList;
    void Start()
    {
        _width = cachedRectTransform.rect.width;
        _partsColor = new ElementType[5];
        
        if (_powerCountTexts != null)
        {
            _textsRectTransform = new RectTransform[_powerCountTexts.Length];
        }
        for (int textIndex = 0; textIndex < _powerCountTexts.Length; textIndex++)
        {
            _textsRectTransform[textIndex] = _powerCountTexts[textIndex].GetComponent<RectTransform>();
        }
        if (_powerBarImage != null)
        {
            _powerBarMat = _powerBarImage.material;
        }
    }

    public void UpdatePowerBar(BattlePlayer[] players)
    {
        if (_powerBarMat == null ||
            players == null)
        {
            return;
        }

        List<BattlePlayer> activePlayers = new List<BattlePlayer>();
        float fullPlayersPower = 0f;
        for (int playerIndex = 0; playerIndex < players.Length; playerIndex++)
        {
            if (players[playerIndex] != null &&
                players[playerIndex].totalPower > 0)
            {
                fullPlayersPower += players[playerIndex].totalPower;
                activePlayers.Add(players[playerIndex]);

                // The colour slot is the player's position among active players, not its index in
                // the players array.
                SetColors(activePlayers.Count - 1, players[playerIndex].element);
            }
        }
        
        //Задаем минимальный размер одной доли, тем самым определяем область для последующего перераспределения.
        float minPartsSize = 0;
        float sumParstSize = 0;
        for (int playerIndex = 0; playerIndex < activePlayers.Count; playerIndex++)
        {
            // The total is positive here because only players with totalPower above zero were
            // added.
            float currRatio = activePlayers[playerIndex].totalPower/fullPlayersPower;
            if (currRatio < MIN_POWER_RATIO)
            {
                minPartsSize += MIN_POWER_RATIO;
            }
            else
            {
                sumParstSize += currRatio;
            }
        }

        //Перераспределяем оставшиеся доли
        List<float> ratioList = new List<float>();
        for (int playerIndex = 0; playerIndex < activePlayers.Count; playerIndex++)
        {
            float currRatio = activePlayers[playerIndex].totalPower / fullPlayersPower;
         

            if (currRatio < MIN_POWER_RATIO)
            {
                currRatio = MIN_POWER_RATIO;
            }
            else
            {
                // Large shares are rescaled to fill what the minimums leave. For powers 5, 45 and
                // 50, shares are 0.05, 0.45 and 0.5. The first is raised to 0.08, and sumParstSize
                // is 0.95. The others become 0.45*0.92/0.95 ≈ 0.436 and 0.5*0.92/0.95 ≈ 0.484, so
                // the three still add up to 1.
                currRatio = currRatio*(1 - minPartsSize)/sumParstSize;
            }
            ratioList.Add(currRatio); 
         
        }

        // Easing is applied only when the number of segments is unchanged; otherwise the bar jumps
        // straight to the new shares.
        if (_lastRatioList != null && _lastRatioList.Count == ratioList.Count)
        {
            for (int ratioIndex = 0; ratioIndex < ratioList.Count; ratioIndex++)
            {
                // Each share moves at most 0.06 per second toward its target.
                ratioList[ratioIndex] = Mathf.MoveTowards(_lastRatioList[ratioIndex], ratioList[ratioIndex], 0.06f * Time.deltaTime);
            }
        }
        // The eased values are stored, so the next call continues the motion from where this one
        // ended.
        _lastRatioList = ratioList;

        //Кладем сформированную шкалу в шейдер
        float ratioSum = RESERVED_BORDERS;
        float prevRatioSum = 0f;
        for (int playerIndex = 0; playerIndex < ratioList.Count; playerIndex++)
        {
            // Only the first three boundaries, _Ratio1 to _Ratio3, are written to the shader.
            if (playerIndex > 2)
            {
                break;
            }

            prevRatioSum = ratioSum;
            if (playerIndex == ratioList.Count - 1)
            {
                // The last segment always ends at 1 so it reaches the bar's end.
                ratioSum = 1;
            }
            else
            {
                // With shares 0.08 and 0.436, boundary 1 is 0.13+0.059 ≈ 0.189 and boundary 2 is
                // 0.189+0.323 ≈ 0.512; the third is set to 1.
                ratioSum += ratioList[playerIndex]*0.74f;
            }
                

            _powerBarMat.SetFloat("_Ratio" + (playerIndex +1), ratioSum);

            if (_powerCountTexts != null && 
                playerIndex < _powerCountTexts.Length &&
                _powerCountTexts[playerIndex] != null)
            {
                if (!_powerCountTexts[playerIndex].enabled)
                {
                    _powerCountTexts[playerIndex].enabled = true;
                }

                _powerCountTexts[playerIndex].text = activePlayers[playerIndex].totalPower.ToString("f0");
                Vector2 currAnchPos = _textsRectTransform[playerIndex].anchoredPosition;

                // For label placement only, the final boundary of 1 is pulled back to 0.87. This
                // keeps the last label centred within the scaled area. The shader value has
                // already been written.
                if (ratioSum >= 1)
                {
                    ratioSum = 0.87f;
                }

                // The label is centred on its segment, measured from the bar's middle. For width
                // 400 and a segment from 0.13 to 0.189, x = 400*(0.1595-0.5) ≈ -136.
                currAnchPos.x = _width * ((ratioSum + prevRatioSum)/2 - 0.5f); 
                _textsRectTransform[playerIndex].anchoredPosition = currAnchPos;
            }
        }

        // Labels beyond the active player count are hidden, so a player without power shows no
        // number.
        for (int textIndex = 0; textIndex < _powerCountTexts.Length; textIndex++)
        {
            if (_powerCountTexts[textIndex] != null)
            {
                _powerCountTexts[textIndex].enabled = textIndex < activePlayers.Count;
            }
        }
    }

    private IEnumerator ReturnOnPosition()
    {
        yield return new WaitForSeconds(0.04f);
        cachedRectTransform.anchoredPosition = new Vector2(0f,-5f);
    }

    private void SetColors(int index, ElementType elementType)
    {
        // Only colour slots 0 to 2 exist, and the material is updated only when a slot's element
        // changes.
        if (_powerBarMat == null ||
            index < 0 ||
            index >= 3 ||
            _partsColor[index] == elementType)
        {
            return;
        }

        _partsColor[index] = elementType;
        _powerBarMat.SetColor("_Color" + index, ElementValues.GetColorByElement(elementType));
    }

}
