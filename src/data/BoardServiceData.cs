using System;
using System.Collections.Generic;

namespace data {
    /// <summary>
    /// The leaderboard server's answer: the daily, weekly and monthly boards, and for each of them
    /// the gift, the update date and the signed-in user's score.
    /// </summary>
    [Serializable]
    internal class BoardServiceData {

        [Serializable]
        internal class Item {
            public string uid;
            public string displayName;
            public long bestScore;
            public int change;
        }

        public List<Item> board0;
        public List<Item> board1;
        public List<Item> board2;
        public int[] giftAmounts;
        public string[] dates;
        public List<int> user;
        public int minBoardGiftSize;
        public int maxBoardSize;
    }
}
