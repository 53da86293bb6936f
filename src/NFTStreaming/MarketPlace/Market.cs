/*
 * Declares an empty Market class in the marketplace namespace, holding no data.
 */
using UnityEngine;
namespace NFTStreaming.MarketPlace
{
    public class Market
    {
    }
}
