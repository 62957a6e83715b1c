/*
 * Tracks which of the five basic colours are in play and assigns colours to balls. ColorsCount is
 * a five-slot tally in which BallType values 1 to 5 map to indices 0 to 4. The static colorsCount
 * is built empty by GenerateRandomColors and kept up to date by addColorFromGame and
 * removeColorFromGame. GenerateRandomColors also shuffles the five colours into randomColor1 to
 * randomColor5, which the random1 to random5 placeholders resolve to. SetColor resolves
 * placeholders and, for new shooter balls, favours colours still visible on the grid while
 * limiting runs of one colour; CheckForReplace recolours catapult balls whose colour has left the
 * board.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ColorBallScript : MonoBehaviour
{
    /// <summary>
    /// Game-wide tally that GetRandomColor and RandomizeColorOfBall draw from; GenerateRandomColors
    /// replaces it.
    /// </summary>
    public static ColorsCount colorsCount;


    public Ball ball;
    public BallType mainColor;
    public BallType colorToChange;

    static BallType randomColor1;
    static BallType randomColor2;
    static BallType randomColor3;
    static BallType randomColor4;
    static BallType randomColor5;

    /// <summary>
    /// Streak of new balls given previousColor: three reds in a row leave it at 0, 1, 2. From then
    /// on, when two or more colours are visible, SetColor redraws up to 50 times to avoid a fourth
    /// red.
    /// </summary>
    public static int previousCount;
    public static BallType previousColor = BallType.random;

    public class ColorsCount
    {
        /// <summary>
        /// Index i holds the count for BallType i + 1.
        /// </summary>
        int[] colors;
        public ColorsCount()
        {
            colors = new int[5];
        }

        public void Clear()
        {
            colors = new int[5];
        }
        /// <summary>
        /// GetItemCount
        /// </summary>
        public int Count(BallType type)
        {
            // Expects a basic colour; other values index outside the array.
            return colors[((int)type) - 1];
        }
        /// <summary>
        /// GetItemCount
        /// </summary>
        public int Count()
        {
            // Counts distinct colours present, not balls: {2,0,5,0,1} gives 3.
            int count = 0;

            for (int i = 0; i < 5; i++)
            {
                if (colors[i] > 0)
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Chooses uniformly over present colours, regardless of their counts: with {2,0,5,0,1} and
        /// rnd 1, blue decrements rnd to 0, green is skipped, and red is returned.
        /// </summary>
        public BallType GetRandom()
        {
            int allCount = Count();

            int rnd = UnityEngine.Random.Range(0, allCount);

            // iterate the list to get the key for the value
            for (int i = 0; i < 5; i++)
            {
                if (colors[i] > 0)
                    if (rnd == 0)
                    {
                        return (BallType)(i + 1);
                    }
                    else
                        rnd--;
            }

            // Reached only when every count is zero.
            return BallType.violet;
        }

        /// <summary>
        /// Returns, with 50% chance each, the colour with the most bubbles or the one with the
        /// second most (the first again when no other colour is present); with all counts zero
        /// both stay 0, giving blue.
        /// </summary>
        public BallType GetRandomMax()
        {
            int alternate = UnityEngine.Random.Range(0, 2);

            int first = 0;
            int second = 0;
            // Trace with {3,0,5,0,1}: i=0 leaves both at 0, i=1 moves second off first to 1
            // through the equality clause, i=2 makes red first and blue second, and the rest
            // change nothing, so blue or red is returned.
            for (int i = 0; i < 5; i++)
            {
                // first and second hold indices, compared by their counts.
                if (colors[i] > colors[first])
                {
                    second = first;

                    first = i;
                }
                else if (colors[i] > colors[second] || second == first)
                    second = i;
            }
            if (colors[second] == 0)
                second = first;

            if (alternate == 0)
                return (BallType)(first + 1);
            else
                return (BallType)(second + 1);
        }
        /// <summary>
        /// ContainKeys
        /// </summary>
        public bool ContainsKey(BallType type)
        {
            // Types outside 1 to 5 give false instead of throwing.
            int index = ((int)type) - 1;
            if (index >= 0 && index < 5)
            {
                return colors[index] > 0;
            }
            return false;
        }
        /// <summary>
        /// SetItem
        /// </summary>
        public void Set(BallType type, int count)
        {
            // Out-of-range types are ignored silently.
            int index = type.GetHashCode() - 1;
            if (index >= 0 && index < 5)
            {
                colors[index] = count;
            }
        }
        /// <summary>
        /// AddItem
        /// </summary>
        public void Update(BallType type, int count)
        {
            // count may be negative to decrement; removeColorFromGame checks ContainsKey first, so
            // its decrements stop at zero.
            int index = ((int)type) - 1;
            if (index >= 0 && index < 5)
            {
                colors[index] += count;
            }
            else
            {
                Debug.LogError("wrong color");
            }

        }
        /// <summary>
        /// RemoveItem
        /// </summary>
        public void Remove(BallType type)
        {
            // Zeroes the colour, whatever its count.
            int index = ((int)type) - 1;
            if (index >= 0 && index < 5)
            {
                colors[index] = 0;
            }
        }

        public void DebugLog()
        {
            print("blue : " + colors[0]);
            print("green : " + colors[1]);
            print("red : " + colors[2]);
            print("violet : " + colors[3]);
            print("yellow : " + colors[4]);
            print("----");
        }
    }

    public static void GenerateRandomColors()
    {
        // The new tally starts empty; counts come back only through later Set or Update calls.
        colorsCount = new ColorsCount();
        int rndIndex = 0;

        List<BallType> colors = new List<BallType>();

        colors.Add(BallType.blue);
        colors.Add(BallType.green);
        colors.Add(BallType.red);
        colors.Add(BallType.violet);
        colors.Add(BallType.yellow);

        // Each pick is removed from the list, so randomColor1 to randomColor5 end up as a
        // permutation of the five colours.
        rndIndex = UnityEngine.Random.Range(0, colors.Count);
        randomColor1 = colors.ElementAt(rndIndex);
        colors.RemoveAt(rndIndex);

        rndIndex = UnityEngine.Random.Range(0, colors.Count);
        randomColor2 = colors.ElementAt(rndIndex);
        colors.RemoveAt(rndIndex);

        rndIndex = UnityEngine.Random.Range(0, colors.Count);
        randomColor3 = colors.ElementAt(rndIndex);
        colors.RemoveAt(rndIndex);

        rndIndex = UnityEngine.Random.Range(0, colors.Count);
        randomColor4 = colors.ElementAt(rndIndex);
        colors.RemoveAt(rndIndex);

        rndIndex = UnityEngine.Random.Range(0, colors.Count);
        randomColor5 = colors.ElementAt(rndIndex);
        colors.RemoveAt(rndIndex);
    }

    /// <summary>
    /// With newball set and a non-empty tally, the choice follows the visible board; otherwise
    /// placeholders map straight to their shuffled colour, and random draws any level colour.
    /// </summary>
    public void SetColor(BallType color, bool newball)
    {
        int colorCount = colorsCount.Count();
        int colorsInLevel = LevelData.colorsLevel.Count;

        if (newball && colorCount > 0)
        {
            ColorsCount currentColorSettedCount = new ColorsCount();
            ColorBallScript[] balls = Creator.Instance.Balls.GetComponentsInChildren<ColorBallScript>();
            int countRandomColor = 0;
            if (balls != null)
            {
                foreach (var ball in balls)
                {
                    // Balls off the grid, or more than 0.5 above meshMaxPosY, are left out of the
                    // visible tally.
                    if (ball.ball.mesh == null)
                    {
                        continue;
                    }

                    if (ball.transform.position.y > Mover.Instance.meshMaxPosY + 0.5f)
                    {
                        continue;
                    }
                    currentColorSettedCount.Update(ball.mainColor, 1);
                }
                // The number of distinct visible colours, which selects the branch below.
                countRandomColor = currentColorSettedCount.Count();
            }

            if (color == BallType.random1)
                color = randomColor1;
            else if (color == BallType.random2)
                color = randomColor2;
            else if (color == BallType.random3)
                color = randomColor3;
            else if (color == BallType.random4)
                color = randomColor4;
            else if (color == BallType.random5)
                color = randomColor5;

            // A resolved colour absent from the visible board falls back to random, for example
            // random2 mapping to green when no green is visible.
            if (color != BallType.random && !currentColorSettedCount.ContainsKey(color))
                color = BallType.random;

            if (color == BallType.random)
            {
                // On Win it draws any level colour; on Init, or with an empty visible board, it
                // draws from the game tally; a single visible colour is always chosen.
                if (GamePlay.Instance.GameStatus == GameStatus.Win)
                {
                    color = LevelData.colorsLevel.ElementAt(UnityEngine.Random.Range(0, colorsInLevel));
                }
                else if (GamePlay.Instance.GameStatus == GameStatus.Init)
                {
                    color = colorsCount.GetRandom();
                }
                else if (countRandomColor == 0)
                {
                    color = colorsCount.GetRandom();
                }
                else if (countRandomColor == 1)
                {
                    color = currentColorSettedCount.GetRandom();
                }
                else
                {
                    // Launches 2, 7, 12 and so on favour the two most common visible colours; the
                    // rest draw uniformly among visible colours.
                    if (Catapult.Instance.launchingCounter % 5 == 2)
                    {
                        int countWhile = 0;
                        do
                        {
                            color = currentColorSettedCount.GetRandomMax();
                            countWhile++;
                        } while (previousCount > 1 && color == previousColor && countWhile < 50);
                    }
                    else
                    {
                        int countWhile = 0;
                        do
                        {
                            color = currentColorSettedCount.GetRandom();
                            countWhile++;
                        } while (previousCount > 1 && color == previousColor && countWhile < 50);
                    }
                }
            }

            // Only new balls update the streak.
            if (color != previousColor)
            {
                previousCount = 0;
                previousColor = color;
            }
            else
            {
                previousCount++;
            }
        }
        else if (color == BallType.random)
        {
            color = LevelData.colorsLevel.ElementAt(UnityEngine.Random.Range(0, colorsInLevel));
        }
        else if (color == BallType.random1)
        {
            color = randomColor1;
        }
        else if (color == BallType.random2)
        {
            color = randomColor2;
        }
        else if (color == BallType.random3)
        {
            color = randomColor3;
        }
        else if (color == BallType.random4)
        {
            color = randomColor4;
        }
        else if (color == BallType.random5)
        {
            color = randomColor5;
        }

        mainColor = color;

        int spriteIndex = ((int)color) - 1;

        // Colours with no sprite at their index keep the current sprite.
        if (Creator.Instance.ball_sprites != null &&
            spriteIndex < Creator.Instance.ball_sprites.Count() && spriteIndex >= 0)
        {
            GetComponent<Ball>().spriteRenderer.sprite = Creator.Instance.ball_sprites[spriteIndex];
        }
    }

    /// <summary>
    /// Chooses uniformly over colours in play; returns violet when none are.
    /// </summary>
    public static BallType GetRandomColor()
    {
        return colorsCount.GetRandom();
    }

    /// <summary>
    /// Moves one count from the old colour to the new one, then repaints without the new-ball
    /// rules.
    /// </summary>
    public void ReplaceRandomColor(BallType toChange)
    {
        // Types ordered after BallType.random are ignored.
        if (toChange > BallType.random)
            return;

        removeColorFromGame(mainColor);
        addColorFromGame(toChange);

        SetColor(toChange, false);
    }

    public void ReplaceRandomColorDelayed()
    {
        ReplaceRandomColor(colorToChange);

        Color color;

        switch (mainColor)
        {
            case BallType.blue:
                color = GameColors.colorBlue;
                break;
            case BallType.green:
                color = GameColors.colorGreen;
                break;
            case BallType.red:
                color = GameColors.colorRed;
                break;
            case BallType.violet:
                color = GameColors.colorViolet;
                break;
            case BallType.yellow:
                color = GameColors.colorYellow;
                break;
            default:
                color = Color.white;
                break;
        }

        // The pooled colour-change burst is tinted with the new colour and parented to this ball;
        // colours outside the switch tint it white.
        GameObject colorChange = EZ_Pooling.EZ_PoolManager.Spawn(Creator.Instance.colorChangePrefab.transform, gameObject.transform.position, Quaternion.identity).gameObject;
        var main = colorChange.GetComponent<ParticleSystem>().main;
        main.startColor = color;
        colorChange.transform.parent = gameObject.transform;
        colorChange.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// A catapult slot keeps its colour only when some visible grid ball shares it; the scan stops
    /// early once all three slots are matched.
    /// </summary>
    public static void CheckForReplace()
    {
        bool replaceActive = true;
        bool replaceNext = true;
        bool replaceBooster = true;
        ColorBallScript[] balls = Creator.Instance.Balls.GetComponentsInChildren<ColorBallScript>();
        foreach (var ball in balls)
        {
            if (ball.ball.mesh == null)
            {
                continue;
            }

            if (ball.transform.position.y > Mover.Instance.meshMaxPosY + 0.5f)
            {
                continue;
            }

            if (Catapult.Instance.Ball != null && Catapult.Instance.Ball.colorBall != null && Catapult.Instance.Ball.colorBall.mainColor == ball.mainColor)
            {
                replaceActive = false;
            }

            if (Catapult.Instance.BallSecond != null && Catapult.Instance.BallSecond.colorBall != null && Catapult.Instance.BallSecond.colorBall.mainColor == ball.mainColor)
            {
                replaceNext = false;
            }

            if (Catapult.Instance.BallBooster != null && Catapult.Instance.BallBooster.colorBall != null && Catapult.Instance.BallBooster.colorBall.mainColor == ball.mainColor)
            {
                replaceBooster = false;
            }

            if (!replaceNext && !replaceActive && !replaceBooster)
            {
                return;
            }
        }

        if (replaceActive &&
            Catapult.Instance.Ball != null &&
            Catapult.Instance.Ball.colorBall != null)
        {
            RandomizeColorOfBall(Catapult.Instance.Ball);
            // Only the active ball also refreshes the aim line, 0.3 s later.
            DrawLine.Instance.Invoke(Strings.ChangeLineColor, 0.3f);
        }

        if (replaceNext &&
            Catapult.Instance.BallSecond != null &&
            Catapult.Instance.BallSecond.colorBall != null)
        {
            RandomizeColorOfBall(Catapult.Instance.BallSecond);
        }

        if (replaceBooster &&
            Catapult.Instance.BallBooster != null &&
            Catapult.Instance.BallBooster.colorBall != null)
        {
            RandomizeColorOfBall(Catapult.Instance.BallBooster);
        }
    }

    public static void addColorFromGame(BallType color)
    {
        colorsCount.Update(color, 1);
    }
    public static void removeColorFromGame(BallType color)
    {
        if (colorsCount.ContainsKey(color))
        {
            colorsCount.Update(color, -1);

        }

        // Runs on every call, even when the colour had no count to remove.
        Catapult.Instance.CheckBallsColorForReplace();
    }

    /// <summary>
    /// Does nothing while no colour is in play; the recolour goes through SetColor's new-ball
    /// rules.
    /// </summary>
    static void RandomizeColorOfBall(Ball ball)
    {
        if (ball != null && ball.colorBall != null && colorsCount.Count() > 0)
        {
            Transform explosionTransform = EZ_Pooling.EZ_PoolManager.Spawn(Creator.Instance.explosion_prefab.transform, ball.transform.position, Quaternion.identity);
            // With no pooled explosion available, the ball keeps its colour.
            if (explosionTransform == null)
            {
                return;
            }
            GameObject explosion = explosionTransform.gameObject;
            if (ball.transform.parent.parent != null)
                explosion.transform.parent = ball.transform.parent.parent.transform;
            explosion.transform.localScale = new Vector3(0.8f, 0.8f, 1);
            Spine.Unity.SkeletonAnimation spineAnim = explosion.GetComponent<Spine.Unity.SkeletonAnimation>();
            // Clearing the name first makes the setter see a change, so a reused effect restarts
            // its animation.
            spineAnim.AnimationName = string.Empty;
            spineAnim.AnimationName = Strings.animation;

            ball.colorBall.SetColor(BallType.random, true);
        }
    }
}
