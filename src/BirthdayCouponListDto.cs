/*
 * Reads one coupon record from a parsed JSON dictionary into read-only fields, converting the id,
 * type and count with Convert.ToInt32 and casting the two text values to string.
 */
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class BirthdayCouponListDto {
    private int mGetItemId;
    private int couponType;
    private string conditionType;
    private string couponName;
    private int count;
    
    public BirthdayCouponListDto(IDictionary<string, object> data){
        // A null dictionary leaves every field at its default, 0 or null; otherwise all five keys
        // are read with the indexer, with no ContainsKey check.
        if( data != null ){
            mGetItemId = System.Convert.ToInt32( data ["m_get_item_id"]);
            couponType = System.Convert.ToInt32( data ["coupon_type"]);
            conditionType = (string)data ["condition_type"];
            couponName = (string)data ["coupon_name"];
            count = System.Convert.ToInt32( data ["count"]);
        }
    }
    
    public int MGetItemId{ get { return mGetItemId; } }
    public int CouponType{ get { return couponType; }  }
    public string ConditionType{ get { return conditionType; }  }
    public string CouponName{ get { return couponName; }  }
    public int Count{ get { return count; }  }
}
