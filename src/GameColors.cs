/*
 * Shared static colour palette with two text colours and five play colours. Each play colour is
 * also wrapped in a particle gradient running from white to it. Channels are written as 0 to 255
 * values divided by 255f to fit Unity's 0 to 1 range.
 */
using UnityEngine;

public class GameColors {


    public static Color colorTextYellow = new Color(255f / 255f, 181f / 255f, 57f / 255f);
    public static Color colorTextGrey = new Color(200f / 255f, 200f / 255f, 200f / 255f);

    public static Color colorBlue = new Color(113f / 255f, 222f / 255f, 254f / 255f);
    public static Color colorGreen = new Color(128f/255f, 255f / 255f,  0f / 255f);
    /// <summary>
    /// 75 / 255f divides as float because the divisor is a float, so the integer literals give the
    /// same result as the others.
    /// </summary>
    public static Color colorRed = new Color(233f / 255f, 75 / 255f, 75 / 255f);
    public static Color colorViolet = new Color(135f / 255f, 48 / 255f, 172 / 255f);
    public static Color colorYellow = new Color(255 / 255f, 231 / 255f, 114 / 255f);

    public static ParticleSystem.MinMaxGradient gradientBlue = new ParticleSystem.MinMaxGradient(Color.white, GameColors.colorBlue);
    public static ParticleSystem.MinMaxGradient gradientGreen = new ParticleSystem.MinMaxGradient(Color.white, GameColors.colorGreen);
    public static ParticleSystem.MinMaxGradient gradientRed = new ParticleSystem.MinMaxGradient(Color.white, GameColors.colorRed);
    public static ParticleSystem.MinMaxGradient gradientViolet = new ParticleSystem.MinMaxGradient(Color.white, GameColors.colorViolet);
    public static ParticleSystem.MinMaxGradient gradientYellow = new ParticleSystem.MinMaxGradient(Color.white, GameColors.colorYellow);
}
