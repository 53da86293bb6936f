/*
 * Field layout for Mintable responses, read by JsonUtility in the Mintable parser. A list
 * wrapper's assets array holds Mintable records, each with index metadata and a source whose data
 * carries the listing and its store. Field names match the JSON keys because JsonUtility maps by
 * name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace NFTStreaming.MarketPlace.Mintable
{
    [Serializable]
    public class MintableList : Market
    {
        /// <summary>
        /// Read from the "assets" key when the parser gets the "&lt;List&gt;" format.
        /// </summary>
        public List<Mintable> assets;
    }

    [Serializable]
    public class Mintable : Market
    {
        /// <summary>
        /// The leading-underscore names match keys of the form _index, _type, _id, _score and
        /// _source in the response.
        /// </summary>
        public string _index;
        public string _type;
        public string _id;
        public Score _score;
        public Source _source;
        public List<long> sort;
    }

    [Serializable]
    public class Data
    {
        public bool resellable;
        public string description;

        public double auction_finish;
        public double startingPrice;
        public string title;
        public string createdAt;
        public string apiURL;
        public string sellers_address;
        public string token_id;
        public string currency;
        public string auctionType;
        public string id;
        public string state;
        public string updatedAt;
        public string owner;
        public string store_id;


        public string animation_url;
        public string address;
        public bool copyright_transfer;
        public string sub_title;
        public int auctionLength;
        public double buyNowPrice;
        public Store store;
        public string url;
        public List<object> tags;
        public string file_key;
        public string parent_id;
        public List<string> preview_images;
        public string category;
        public int view_count;
        public string type;
    }

    /// <summary>
    /// Has no fields, so any content under _score is dropped on parsing.
    /// </summary>
    [Serializable]
    public class Score
    {
    }

    [Serializable]
    public class Source
    {
        /// <summary>
        /// The listing details sit one level down, under _source.data.
        /// </summary>
        public Data data;
    }

    [Serializable]
    public class Store
    {
        public int item_count;
        public string owner;
        public int royalty_amount;
        public string address;
        public string sub_title;
        public int batch_mint;
        public string description;
        public string deployedBy;
        public int number_of_reviews;
        public string title;
        public string metadataSelection;
        public string tags;
        public string createdAt;
        public string apiURL;
        public string cover_image;
        public bool is_deployed;
        public string id;
        public string category;
        public int items_sold;
        public string updatedAt;
    }
}
