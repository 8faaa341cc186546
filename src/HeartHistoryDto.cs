/*
 * Holds one read-only heart history record, built from a dictionary parsed from JSON.
 */
using System.Collections.Generic;

public class HeartHistoryDto {
	#region メンバー

	private int type;
	private int data;
	private int freeHeart;
	private int chargeHeart;
	private string date;
	private string name;
	
	#endregion
	
	#region プロパティ

	public int Type {
		get {
			return type;
		}
	}

	public int Data {
		get {
			return data;
		}
	}
	
	public int FreeHeart {
		get {
			return freeHeart;
		}
	}

	public int ChargeHeart {
		get {
			return chargeHeart;
		}
	}


	public string Date {
		get {
			return date;
		}
	}

	public string Name {
		get {
			return name;
		}
	}
	#endregion

	#region コンストラクタ

	/// <summary>
	/// Every key must be present, or the indexer throws. Convert.ToInt32 turns a null number into
	/// 0, and a null string stays null. FreeHeart is read from the heart_number key.
	/// </summary>
	public HeartHistoryDto(IDictionary<string, object> data) {
		this.type =  System.Convert.ToInt32(data["type"]);
		this.data = System.Convert.ToInt32(data["data"]);
		this.freeHeart = System.Convert.ToInt32(data["heart_number"]);
		this.chargeHeart = System.Convert.ToInt32(data["charge_heart"]);
		this.date = (string)data["date"];
		this.name = (string)data["name"];
		
	}

	#endregion
	
}
