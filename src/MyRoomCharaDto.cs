/*
 * Holds one character entry of the My Room list that MyRoomCharaListDao builds from the
 * "chara_list" array of its API reply. The constructor reads fifteen fixed keys from the
 * deserialized entry into private fields. Read-only properties then return them, except
 * ImageFilePath, which resolves the stored path through MasterDao.SetPathUrl on each read. Numbers
 * are converted with Convert.ToInt32 and text values are cast to String.
 */
using System;
using System.Collections;
using System.Collections.Generic;

    public class MyRoomCharaDto
    {
        #region Static Methods
        #endregion Static Methods
        #region Static Fields

        #endregion Static Fields

        #region Instance Fields
        // マスタ　称号ID
        private Int32 titleId;
        // マスタ　キャラID
        private Int32 charaId;
        // 入手時のアイテムのID
        private Int32 getItemId;
        // 移行前のアイテムのID
        private Int32 exchangeGetItemId;
        // 移行フラグ
        private Int32 exchangeFlag;
        // 所持pt
        private Int32 point;
        // 画像ファイルパス
        private String imageFilePath;
        // 開放フラグ
        private Int32 releaseFlag;
        // アクティブフラグ
        private Int32 activeFlag;
        // 強制呼びかけフラグ
        private Int32 compelMessageFlag;
        // 開放日時
        private String getDate;
        // 並び順
        private Int32 sortNumber;
        // ストーリーフラグ
        private Int32 isStoryFlag;
        // レベル
        private Int32 level;
        // トータルスコア
        private Int32 totalScore;
        #endregion Instance Fields

        #region Constructors

        /// <summary>
        /// A null dictionary leaves every field at 0 or null. A missing key throws
        /// KeyNotFoundException, which MyRoomCharaListDao.Using catches and logs. Wrong value types
        /// throw other exceptions that are not caught there.
        /// </summary>
        public MyRoomCharaDto(IDictionary<string, object> data)
        {
            if(data != null)
            {
                // Each Int32 field takes a JSON null as 0 through Convert.ToInt32. Text that is
                // not a number, or a number beyond Int32 range, throws.
                titleId = Convert.ToInt32(data["m_title_id"]);
                charaId = Convert.ToInt32(data["m_chara_id"]);
                getItemId = Convert.ToInt32(data["m_get_item_id"]);
                exchangeGetItemId = Convert.ToInt32(data["m_exchange_get_item_id"]);
                exchangeFlag = Convert.ToInt32(data["exchange_flag"]);
                point = Convert.ToInt32(data["point"]);
                // The relative path is stored as sent; ImageFilePath resolves it on each read.
                imageFilePath = (String)data["img"];
                releaseFlag = Convert.ToInt32(data["release_flag"]);
                activeFlag = Convert.ToInt32(data["active_flag"]);
                compelMessageFlag = Convert.ToInt32(data["compel_message_flag"]);
                // The server key is "get_date" even though the field comment calls it the release
                // time. The value is kept as raw text and not parsed.
                getDate = (String)data["get_date"];
                sortNumber = Convert.ToInt32(data["sort_number"]);
                isStoryFlag = Convert.ToInt32(data["is_story_flag"]);
                level = Convert.ToInt32(data["level"]);
                // The total score is stored as Int32 too, so a server total above Int32.MaxValue
                // throws OverflowException here.
                totalScore = Convert.ToInt32(data["total_score"]);
            }
        }
        #endregion

        #region Instance Properties
        // マスタ　称号ID
        public Int32 TitleId
        {
            get
            {
                return titleId;
            }
        }
        // マスタ　キャラID
        public Int32 CharaId
        {
            get
            {
                return charaId;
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
        // 所持pt
        public Int32 Point
        {
            get
            {
                return point;
            }
        }
        // 画像ファイルパス
        public String ImageFilePath
        {
            get
            {
                return MasterDao.SetPathUrl(imageFilePath, MasterDao.KEY.none, MasterDao.SUB_KEY.none);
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
        // アクティブフラグ
        public Int32 ActiveFlag
        {
            get
            {
                return activeFlag;
            }
        }
        // 強制呼びかけフラグ
        public Int32 CompelMessageFlag
        {
            get
            {
                return compelMessageFlag;
            }
        }
        // 開放日時
        public String GetDate
        {
            // GetDate is a property despite its name, returning the stored "get_date" text.
            get
            {
                return getDate;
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
        // ストーリーフラグ
        public Int32 IsStoryFlag
        {
            get
            {
                return isStoryFlag;
            }
        }
        // レベル
        public Int32 Level
        {
            get
            {
                return level;
            }
        }
        // トータルスコア
        public Int32 TotalScore
        {
            get
            {
                return totalScore;
            }
        }
        #endregion Instance Properties
    }
