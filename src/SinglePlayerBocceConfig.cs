using System;
using System.Collections.Generic;
using UnityEngine;

// The balls the computer and unnamed opponents play with: a look for each part.
public class SinglePlayerBocceConfig : ScriptableObjectSingleton<SinglePlayerBocceConfig>
{
    [Serializable]
    public class BoccePartInfo
    {
        public int lookIndex;
        public BoccePropertyType type;
    }

    [Serializable]
    public class Bocce
    {
        public List<BoccePartInfo> parts = new List<BoccePartInfo>();
    }

    public List<Bocce> bocce = new List<Bocce>();
}
