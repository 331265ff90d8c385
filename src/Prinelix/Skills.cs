/*
 * Declares skill progression data: per-level XP thresholds, per-category accumulated points, and
 * per-skill point costs with unlock flags. Alongside it sits a Skills behaviour whose static
 * methods are the lookups other code calls, such as Skinner's level check.
 */
using System.Collections.Generic;
using FullInspector;
using UnityEngine;

namespace Prinelix
{
    public class SkillLevel
    {
        public int xPToAdvance;
    }
    public class SkillCategory
    {
        public int PointsAccumulated;
    }
    public class Skill
    {
        public int PointsRequired;
        public bool Unlocked;
    }
    
    public class Skills : BaseBehavior
    {
        public Dictionary<SkillCategoryType, List<int>> _skillPoints;
        
        private Dictionary<SkillCategoryType, SkillCategory> _skills;
        public static void AddSkillPoints(SkillCategoryType type, int points)
        {
        }
        public static int GetSkillLevel(SkillCategoryType type)
        {
            return 0;
        }
        public static bool CheckSkillUnlocked(SkillType type)
        {
            return true;
        }
    }
}
