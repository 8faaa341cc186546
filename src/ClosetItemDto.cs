/*
 * Holds one item of a closet list that MyRoomClosetDao builds from each entry of the dress,
 * comment pack, background image and BGM lists in its API reply. The constructor copies each JSON
 * key into a private field once, and the read-only properties return those fields unchanged. The
 * one exception is ImageFilePath, which passes the stored relative path through
 * MasterDao.SetPathUrl on every read. Numeric values go through Convert.ToInt32, and text values
 * are cast to String.
 */
using System;
using System.Collections;
using System.Collections.Generic;

    public class ClosetItemDto
    {
        #region Static Methods
        #endregion Static Methods
        #region Static Fields

        #endregion Static Fields

        #region Instance Fields
        // ID
        private Int32 id;
        // 種別
        private Int32 type;
        // 入手時のアイテムのID
        private Int32 getItemId;
        // 移行前のアイテムのID
        private Int32 exchangeGetItemId;
        // 移行フラグ
        private Int32 exchangeFlag;
        // アイテム名
        private String name;
        // 所持pt
        private Int32 point;
        // スコア
        private Int32 score;
        // 画像ファイルパス
        private String imageFilePath;
        // アクティブフラグ
        private Int32 activeFlag;
        // 新アイテムフラグ
        private Int32 newFlag;
        // アイテム情報フラグ
        private Int32 infoFlag;
        // 開放フラグ
        private Int32 releaseFlag;
        // 開放日時
        private String releaseDate;
        // 並び順
        private Int32 sortNumber;
        // ボイスパックフラグ
        private Int32 voicePackFlag;
        // 画像バンドルID
        private Int32 bundleId;
        #endregion Instance Fields

        #region Constructors

        /// <summary>
        /// A null dictionary skips every assignment, so the fields stay at 0 and null. If the
        /// dictionary lacks any of the keys, the indexer throws KeyNotFoundException, and
        /// MyRoomClosetDao.Using is the code that catches it. Fields assigned before the missing
        /// key are lost along with the half-built object.
        /// </summary>
        public ClosetItemDto(IDictionary<string, object> data)
        {
            if(data != null)
            {
                // Convert.ToInt32 turns a null value into 0. It throws FormatException for
                // non-numeric text and OverflowException for values outside Int32. Neither of
                // these is the exception the loader catches.
                id = Convert.ToInt32(data["id"]);
                type = Convert.ToInt32(data["type"]);
                getItemId = Convert.ToInt32(data["m_get_item_id"]);
                exchangeGetItemId = Convert.ToInt32(data["m_exchange_get_item_id"]);
                exchangeFlag = Convert.ToInt32(data["exchange_flag"]);
                // A plain cast: a JSON null gives a null name, and any non-string value, such as a
                // number, throws InvalidCastException.
                name = (String)data["name"];
                point = Convert.ToInt32(data["point"]);
                score = Convert.ToInt32(data["score"]);
                // Keeps the path exactly as sent; ImageFilePath turns it into a URL later.
                imageFilePath = (String)data["img"];
                activeFlag = Convert.ToInt32(data["active_flag"]);
                newFlag = Convert.ToInt32(data["new_flag"]);
                infoFlag = Convert.ToInt32(data["info_flag"]);
                releaseFlag = Convert.ToInt32(data["release_flag"]);
                // Kept as the server's text and never parsed as a date.
                releaseDate = (String)data["release_date"];
                sortNumber = Convert.ToInt32(data["sort_number"]);
                voicePackFlag = Convert.ToInt32(data["voice_pack_flag"]);
                bundleId = Convert.ToInt32(data["bundle_id"]);
            }
        }
        #endregion

        #region Instance Properties
        // ID
        public Int32 Id
        {
            get
            {
                return id;
            }
        }
        // 種別
        public Int32 Type
        {
            get
            {
                return type;
            }
        }
        // 入手時のアイテムのID
        public Int32 GetItemId
        {
            get
            {
                return getItemId;
            }
        }
        // 移行前のアイテムのID
        public Int32 ExchangeGetItemId
        {
            get
            {
                return exchangeGetItemId;
            }
        }
        // 移行フラグ
        public Int32 ExchangeFlag
        {
            get
            {
                return exchangeFlag;
            }
        }
        // アイテム名
        public String Name
        {
            get
            {
                return name;
            }
        }
        // 所持pt
        public Int32 Point
        {
            get
            {
                return point;
            }
        }
        // スコア
        public Int32 Score
        {
            get
            {
                return score;
            }
        }
        // 画像ファイルパス
        public String ImageFilePath
        {
            get
            {
                // Nothing is cached, so each read calls SetPathUrl again with the raw path and
                // KEY.none and SUB_KEY.none. Callers that read it often in a loop pay that cost
                // every time.
                return MasterDao.SetPathUrl(imageFilePath, MasterDao.KEY.none, MasterDao.SUB_KEY.none);
            }
        }
        // アクティブフラグ
        public Int32 ActiveFlag
        {
            get
            {
                return activeFlag;
            }
        }
        // 新アイテムフラグ
        public Int32 NewFlag
        {
            get
            {
                return newFlag;
            }
        }
        // アイテム情報フラグ
        public Int32 InfoFlag
        {
            get
            {
                return infoFlag;
            }
        }
        // 開放フラグ
        public Int32 ReleaseFlag
        {
            get
            {
                return releaseFlag;
            }
        }
        // 開放日時
        public String ReleaseDate
        {
            get
            {
                return releaseDate;
            }
        }
        // 並び順
        public Int32 SortNumber
        {
            get
            {
                return sortNumber;
            }
        }
        // ボイスパックフラグ
        public Int32 VoicePackFlag
        {
            get
            {
                return voicePackFlag;
            }
        }
        // 画像バンドルID
        public Int32 BundleId
        {
            get
            {
                return bundleId;
            }
        }
        #endregion Instance Properties
    }
