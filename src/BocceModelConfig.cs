/*
 * Holds the looks each ball part can take, their prices and whether they are owned. It applies
 * looks to a BocceAssembler by writing look indices into its looks array at the part's enum value.
 * Init fills each look's type and index from its place in bocceModels, and isOwned relies on those
 * values. LookVersions caps how many looks of a part count for an older version.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// The parts a ball is assembled from; each indexes BocceModelConfig.bocceModels.
public enum BoccePropertyType
{
    BocceBall,
    Pattern,
    Ring
}

public class BocceModelConfig : ScriptableObjectSingleton<BocceModelConfig>
{
    [Serializable]
    public class ModelLook
    {
        public string name;
        public int coinPrice;
        public int dollarPrice;
        public float lineLength;

        /// <summary>
        /// Not serialized: these are filled by Init, not from the asset.
        /// </summary>
        [NonSerialized] public BoccePropertyType type;
        [NonSerialized] public int index;

        public bool isOwned { get { return PlayerInventory.instance.isOwned(type, index); } }
    }

    // Looks added in sinceVersion or later are unknown to older peers, which know countBefore.
    [Serializable]
    public class LookVersions
    {
        public int sinceVersion;
        public int countBefore;

        public int getCountForVersion(int version, int count)
        {
            // With sinceVersion 3, countBefore 5 and count 8, version 2 gets 5 and version 3 gets
            // 8; a count of 4 stays 4 either way.
            return version >= sinceVersion ? count : Mathf.Min(count, countBefore);
        }
    }

    [Serializable]
    public class BoccePart
    {
        public BoccePropertyType type;
        public List<ModelLook> look = new List<ModelLook>();
        public LookVersions versions = new LookVersions();

        public ModelLook GetModelLook(int index)
        {
            // The List indexer throws on an index outside the list.
            return look[index];
        }

        public void ApplyLook(BocceAssembler assembler, int index)
        {
            assembler.looks[(int)type] = index;
        }
    }

    public List<BoccePart> bocceModels = new List<BoccePart>();
    public FloatRange difficultyMultRange;

    protected override void Init()
    {
        foreach (BoccePart part in bocceModels) {
            for (int i = 0; i < part.look.Count; i++) {
                part.look[i].type = part.type;
                part.look[i].index = i;
            }
        }
    }

    /// <summary>
    /// Returns the first part whose type has the given value, or null.
    /// </summary>
    public BoccePart GetBoccePart(int part)
    {
        foreach (BoccePart p in bocceModels) {
            if ((int)p.type == part) return p;
        }
        return null;
    }

    // Puts the player's saved look of every part on the ball.
    public void CreateBocce(BocceAssembler assembler)
    {
        foreach (BoccePart part in bocceModels) {
            part.ApplyLook(assembler, GGPlayerSettings.instance.BoccePropertyForType(part.type).activeIndex);
        }
    }

    public void DeleteBocce(BocceAssembler assembler)
    {
        // Resets every slot to -1, which means no look.
        for (int i = 0; i < assembler.looks.Length; i++) assembler.looks[i] = -1;
    }
}
