/*
 * Response shapes for NFTPort: a single asset, and a list wrapper holding assets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NFTStreaming.MarketPlace.NFTPort
{
    [Serializable]
    public class NFTPort : Market
    {
    }

    [Serializable]
    public class NFTPortList : Market
    {
        public List<NFTPort> assets;
    }
}
