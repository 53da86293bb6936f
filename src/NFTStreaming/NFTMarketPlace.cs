/*
 * Declares an empty NFTMarketPlace MonoBehaviour component with no fields or logic.
 */
namespace NFTStreaming
{
    using UnityEngine;
    using UnityEngine.UI;

    public class NFTMarketPlace : MonoBehaviour
    {
    }


}
