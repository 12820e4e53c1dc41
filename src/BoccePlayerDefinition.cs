/*
 * Stores named bocce player skills as a singleton asset and turns a skill's precision settings
 * into random 2D offsets. SkillParameterVector2.Random copies its base precision and sigma2 and
 * lets an AdjustmentVector2 shift them based on the score difference. It then draws a Gaussian
 * value for each axis and gives it a random sign. Init numbers the skills by list position, and
 * GetPlayerSkill finds one by name.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoccePlayerDefinition : ScriptableObjectSingleton<BoccePlayerDefinition>
{
    public enum AdjustType
    {
        DontAdjust,
        Absolute,
        Percent
    }
    
    [System.Serializable]
    public class AdjustmentVector2
    {
        public AdjustType type;
        public int maxScoreDifference;
        public Vector2 precisionAdjust;
        public Vector2 sigma2Adjust;

        public void Adjust(ref Vector2 precision, ref Vector2 sigma2, float scoreDifference)
        {
            if (type == AdjustType.DontAdjust)
                return;
            
            // The weight is the share of maxScoreDifference reached. Unity's Vector2.Lerp clamps
            // it to 0..1, so larger gaps give the full adjustment. With max 4 and a difference of
            // -2, f is 0.5.
            float f = Mathf.Abs(scoreDifference) / maxScoreDifference;
            if (type == AdjustType.Absolute)
            {
                precision = Vector2.Lerp(precision, precisionAdjust, f);
                sigma2 = Vector2.Lerp(sigma2, sigma2Adjust, f);
            } else if (type == AdjustType.Percent)
            {
                // Percent values are fractions added to 1, and the scale is floored at 0.01 so it
                // never turns negative. With adjust 0.2, precision 10 and f 0.5, the result is
                // Lerp(10, 12, 0.5), which is 11.
                Vector2 precisionScale = new Vector2(MathEx.Max(0.01f, 1f + precisionAdjust.x), MathEx.Max(0.01f, 1f + precisionAdjust.y));
                Vector2 sigma2Scale = new Vector2(MathEx.Max(0.01f, 1f + sigma2Adjust.x), MathEx.Max(0.01f, 1f + sigma2Adjust.y));
                precision = Vector2.Lerp(precision, new Vector2(precisionScale.x * precision.x, precisionScale.y * precision.y), f);
                sigma2 = Vector2.Lerp(sigma2, new Vector2(sigma2Scale.x * sigma2.x, sigma2Scale.y * sigma2.y), f);
            }
        }
    }
    
    [System.Serializable]
    public class SkillParameterVector2
    {
        public Vector2 precision;
        public Vector2 sigma2;

        public AdjustmentVector2 adjustmentWhenWinning;
        public AdjustmentVector2 adjustmentWhenLoosing;

        public Vector2 Random(float scoreDiff = 0)
        {
            // Vector2 is a struct, so adjusting these copies leaves the serialized base values
            // unchanged for later calls.
            Vector2 _precision = precision;
            Vector2 _sigma2 = sigma2;

            // A negative difference uses the losing adjustment and a positive one uses the winning
            // adjustment. Zero keeps the base values.
            if (scoreDiff < 0)
            {
                adjustmentWhenLoosing.Adjust(ref _precision, ref _sigma2, scoreDiff);
            } else if (scoreDiff > 0)
            {
                adjustmentWhenWinning.Adjust(ref _precision, ref _sigma2, scoreDiff);
            }
            
            // Range(0, 100) returns 0..99, so each sign is -1 or 1 with even odds.
            int signX = UnityEngine.Random.Range(0, 100) >= 50 ? -1 : 1;    
            int signY = UnityEngine.Random.Range(0, 100) >= 50 ? -1 : 1;    
            

            float vx = signX * GaussDistribution.instance.Next(_precision.x, _sigma2.x * 0.5f);
            float vy = signY * GaussDistribution.instance.Next(_precision.y, _sigma2.y * 0.5f);
            
            return new Vector2(vx, vy);            
        }
    }
    
    [System.Serializable]
    public class SkillDefinition
    {
        public string name;
        
        public int index;

        public SkillParameterVector2 precision;
        public SkillParameterVector2 dislodgePrecision;

        public FloatRange widthPresision;
        public FloatRange lengthPrecision;
        
        public FloatRange dislodgePreference;
        public FloatRange dislodgeWidthPrecision;
        public FloatRange dislodgeLengthPrecision;
         
        public FloatRange dislodgeSpeed;
        
        public FloatRange jackDistance;
        
        public void Init(int index)
        {
            this.index = index;
        }
    }
    
    
    public List<SkillDefinition> boccePlayerSkill = new List<SkillDefinition>();


    protected override void Init()
    {
        // Each index equals the skill's list position, so reordering the list changes it.
        int i = 0;
        foreach (BoccePlayerDefinition.SkillDefinition def in boccePlayerSkill)
        {
            def.Init(i);
            i++;
        }
    }
    
    /// <summary>
    /// Matches names without regard to case and skips null names. If nothing matches, it logs an
    /// error and falls back to the first skill, which throws when the list is empty.
    /// </summary>
    public SkillDefinition GetPlayerSkill(string skillName)
    {
        foreach (BoccePlayerDefinition.SkillDefinition def in boccePlayerSkill)
        {
            if (def.name == null || skillName == null)
                continue;
            if (def.name.ToLower() == skillName.ToLower())
                return def;
        }
        
        Debug.LogError("No skill for the player");
        return boccePlayerSkill[0];
    }
    
    
}
