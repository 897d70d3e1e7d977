/*
 * Keeps one shared, lazily created game-state object for the session. It holds the local player's
 * latest tick entity and the best rank reached, and wraps the integer audio and first-run flags
 * stored in PlayerPrefs. Nothing here is persisted except those PlayerPrefs flags; the tick and
 * rank reset when the process restarts.
 */
using Next.Packets;
using UnityEngine;

namespace AssemblyCSharp{
    public class GameModule{
        public static readonly string LOCAL_AUDIO_KEY = "local_audio_key";
        public static readonly string LOCAL_PLAYER_FIRST = "local_player_first";

        public static readonly string LOCAL_FIRST_IN_SHOP ="local_first_in_shop";

        private Entity playerTick;
        
        private uint bestRank;

        private static GameModule _instance;

        public AccountSession AccountSession { get; set; }

        private GameModule (){
        }

        /// <summary>
        /// The instance is created on first access. Every caller shares it for the life of the
        /// process.
        /// </summary>
        public static GameModule Instance {
            get {
                return _instance ?? (_instance = new GameModule());
            }
        }

        public void SetPlayerTick(Entity tick){
            this.playerTick = tick;
        }

        public Entity GetPlayerTick(){
            return this.playerTick;
        }

        /// <summary>
        /// Returns 0 until SetPlayerTick has given a tick, so 0 also means no local player yet.
        /// </summary>
        public uint GetUid(){
            if(playerTick == null){
                return 0;
            }
            return playerTick.uid.Value;
        }

        /// <summary>
        /// Zero means unset, and lower ranks are better. Reports of 5, 3 and 7 leave 3, and
        /// ClearRank sets the value back to unset.
        /// </summary>
        public void UpdateBestRank(uint rank){
            if(this.bestRank == 0 || this.bestRank > rank){
                this.bestRank = rank;
            }
        }

        public uint GetBestRank(){
            return bestRank;
        }

        public void ClearRank(){
            this.bestRank = 0;
        }

        public void RestoreBGMusic(int open){
            PlayerPrefs.SetInt(LOCAL_AUDIO_KEY,open);
        }

        /// <summary>
        /// PlayerPrefs.GetInt returns 0 for a key that was never stored, so the same holds for the
        /// other two getters below.
        /// </summary>
        public int GetBGMusic(){
            return PlayerPrefs.GetInt(LOCAL_AUDIO_KEY);
        }

        public void RestoreFirstTime(int first){
            PlayerPrefs.SetInt(LOCAL_PLAYER_FIRST,first);
        }

        public int GetFirstTime(){
            return PlayerPrefs.GetInt(LOCAL_PLAYER_FIRST);
        }

        public void RestoreFirstTimeInShop(int first){
            PlayerPrefs.SetInt(LOCAL_FIRST_IN_SHOP,first);
        }

        public int GetFirstTimeInShop(){
            return PlayerPrefs.GetInt(LOCAL_FIRST_IN_SHOP);
        }
        
    }
}
