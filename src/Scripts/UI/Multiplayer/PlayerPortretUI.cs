/*
 * Shows a player portrait with optional league wing decorations on the left, the right or both
 * sides. Initialize rebuilds both wing objects, stores the rating and the visibility choice, and
 * refreshes the wings; SetLeagueElementVisible changes only the side and refreshes again.
 */
using UnityEngine;
using UnityEngine.UI;
using Multiplayer;

/// <summary>
/// Selects which wing decorations are shown: BOTH turns on left and right, and NONE hides both.
/// </summary>
public enum LeagueWingsVisibleType
{
    NONE,
    LEFT,
    RIGHT,
    BOTH
}

public class PlayerPortretUI : CachedRectTransform
{
    [SerializeField]
    private Image _backImage;
    [SerializeField]
    private Image _playerPortretImage;

    [SerializeField]
    private LeagueWingsUI _leftWings;
    [SerializeField]
    private LeagueWingsUI _rightWings;

    private LeagueWingsVisibleType _visiblePart;
    private MultiplayerRating _multiplayerRating;


    public void Initialize( int portretID, LeagueWingsVisibleType visiblePart, MultiplayerRating rating )
    {
        // The wing fields are replaced with what RecreateUI returns before anything else uses
        // them.
        _leftWings = _leftWings.RecreateUI();
        _rightWings = _rightWings.RecreateUI();

        SetPortret( portretID );
        _visiblePart = visiblePart;
        _multiplayerRating = rating;
        UpdateLeagueElementVisible();
    }

    public void ChangeColorBackImage( Color newColor )
    {
        if( _backImage != null )
        {
            _backImage.color = newColor;
        }
    }

    public void SetPortret( int portretID )
    {
    }

    public void SetLeagueElementVisible( LeagueWingsVisibleType visiblePart )
    {
        _visiblePart = visiblePart;
        UpdateLeagueElementVisible();
    }

    protected void UpdateLeagueElementVisible()
    {
        MultiplayerLeague league = MultiplayerLeague.NONE;
        byte subleague = 0;
        // Without a rating, the wings fall back to league NONE with subleague 0.
        if( _multiplayerRating != null )
        {
            league = _multiplayerRating.league;
            subleague = _multiplayerRating.subleague;
        }

        if( _leftWings != null )
        {
            _leftWings.SetActive( _visiblePart == LeagueWingsVisibleType.LEFT || _visiblePart == LeagueWingsVisibleType.BOTH );
            // The league is set even when this wing is being hidden.
            _leftWings.SetLeague( league, subleague );
        }
        if( _rightWings != null )
        {
            _rightWings.SetActive( _visiblePart == LeagueWingsVisibleType.RIGHT || _visiblePart == LeagueWingsVisibleType.BOTH );
            _rightWings.SetLeague( league, subleague );
        }
    }

}
