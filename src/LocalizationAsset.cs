/*
 * Unity data asset holding one language's key/value text pairs, serialized by Unity.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BackOfficeSDK
{
    public class LocalizationAsset : ScriptableObject
    {
        public List<LocalizationEntry> entries;
    }

    [Serializable]
    public class LocalizationEntry
    {
        public string key;
        public string value;
    }
}
