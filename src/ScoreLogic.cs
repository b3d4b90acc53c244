/*
 * Tracks one level's score inputs in CryptedInt values: elapsed milliseconds, the move count and
 * time spent in place, and turns them into a score and a star rating. Begin starts counting,
 * Update adds frame time while running and unpaused, AddMove counts moves and End stops.
 * SetInPlace decides whether frame time also goes to the in-place counters. An unbroken in-place
 * stretch over four seconds, after more than eight moves beyond the minimum, calls
 * GameManager.OpenAdHintPopup once per component.
 */
using UnityEngine;

public class ScoreLogic : MonoBehaviour
{
    int iMinimumMoves = 1;
    const int iMaxScore = 10000;
    const int iThreeStarScore = 9000;
    const int iTwoStarScore = 3000;

    CryptedInt ciElapsed;
    CryptedInt ciMoves;
    CryptedInt ciInplace;
    CryptedInt ciLastInplace;

    bool bRunning;
    bool bInplace;
    bool adHintShown = false;

    void Start()
    {
        bRunning = false;
        bInplace = true;
        ciElapsed = new CryptedInt();
        ciMoves = new CryptedInt();
        ciInplace = new CryptedInt();
        ciLastInplace = new CryptedInt();
    }

    public void Begin(int MinimumMoves)
    {
        if (!bRunning)
        {
            iMinimumMoves = MinimumMoves;
            
            bRunning = true;
            bInplace = false;
            ciElapsed.Set(0);
            ciInplace.Set(0);
            ciLastInplace.Set(0);
        }
    }

    public void Update()
    {
        if (bRunning && !GameManager.Instance.GamePaused)
        {
            // Time is kept as whole milliseconds, so each frame's fraction of a millisecond is
            // dropped by the cast.
            ciElapsed += (int)(Time.deltaTime * 1000);
        }

        if (bRunning && !GameManager.Instance.GamePaused)
        {
            if (bInplace)
            {
                ciInplace += (int)(Time.deltaTime * 1000);
                ciLastInplace += (int)(Time.deltaTime * 1000);
            }
            else
            {
                ciLastInplace.Set(0);
            }
        }

        if (!adHintShown && ciLastInplace.Get() > 4000 && ciMoves.Get() > iMinimumMoves + 8)
        {
            adHintShown = true;
            GameManager.OpenAdHintPopup();
        }
    }

    public int GetInPlaceTime()
    {
        return ciInplace.Get();
    }

    public int GetLastInPlaceTime()
    {
        return ciLastInplace.Get();
    }

    public CryptedInt GetCryptedInPlaceTime()
    {
        return ciInplace;
    }

    public void SetInPlace(bool inplace)
    {
        bInplace = inplace;
    }

    public void AddMove()
    {
        if (bRunning)
        {
            ciMoves += 1;
        }
    }

    public void End()
    {
        bRunning = false;
    }

    public int GetMoves()
    {
        return ciMoves.Get();
    }

    public int GetElapsedTimeInMillis()
    {
        return ciElapsed.Get();
    }

    public float GetElapsedTimeInSeconds()
    {
        return ciElapsed.Get() / 1000.0f;
    }

    public CryptedInt GetScore()
    {
        int iExtraMoves = System.Math.Max(0, GetMoves() - iMinimumMoves);

        double dReferenceMoves = iMinimumMoves * 1.15;
        // Decay is set so that 15% extra moves over the minimum keeps 80% of the maximum: with
        // minimum 20 the reference is 23, decay is ln(1.25)/3 ≈ 0.0744, and 3 extra moves give
        // 10000 × 0.8 = 8000.
        double dDecay = -System.Math.Log(0.8) / (dReferenceMoves - iMinimumMoves);
        double dMoveScore = iMaxScore * System.Math.Exp(-dDecay * iExtraMoves);

        int iInPlaceTime = GetInPlaceTime();
        double dInPlacePenaltyFactor = 0.2;
        // Each in-place millisecond costs 0.2 points, so 5 seconds in place subtract 1000 before
        // the result is clamped to 1000..10000.
        int iInPlacePenalty = (int)(iInPlaceTime * dInPlacePenaltyFactor);
        
        int iCurrentScore = (int)dMoveScore;
        iCurrentScore -= iInPlacePenalty;
        CryptedInt scoreToCount = new CryptedInt(iCurrentScore);
        scoreToCount.Clamp(1000, iMaxScore);
        return scoreToCount;
    }

    public CryptedInt GetStars()
    {
        CryptedInt currentScore = GetScore();
        int stars = 1;
        // The score is clamped to at least 1000, so the result is 1, 2 or 3 stars: 3 from 9000, 2
        // from 3000, otherwise 1.
        if (currentScore.Get() >= iThreeStarScore)
        {
            stars = 3;
        }
        else if (currentScore.Get() >= iTwoStarScore)
        {
            stars = 2;
        }

        CryptedInt starsToCount = new CryptedInt(stars);
        starsToCount.Clamp(0, 3);
        return starsToCount;
        
    }

}
