/*
 * Holds one roulette item: its id, name, sort number, bonus type and bonus rank, read from a
 * string-keyed dictionary. RouletteDao builds one for each element of item_list.
 */
using System.Collections.Generic;
using System;

public class RouletteDto {
    private int rouletteItemId;
    private string name;
    private int sortNumber;
    private int bonusType;
    private int bonusRank;

    public RouletteDto(IDictionary<string, object> data) {
		// A null dictionary leaves zeros and a null name. A missing key throws, and RouletteDao's
		// catch then shows the error scene.
		if (data != null) {
            this.rouletteItemId = Convert.ToInt32(data["m_roulette_item_id"]);
            this.name = (string)data["name"];
            this.sortNumber = Convert.ToInt32(data["sort_number"]);
            this.bonusType = Convert.ToInt32(data["bonus_type"]);
            this.bonusRank = Convert.ToInt32(data["bonus_rank"]);
        }
    }

    public int RouletteItemId {
        get { return rouletteItemId; }
    }
    
    public string Name {
        get { return name; }
    }
    
    public int SortNumber {
        get { return sortNumber; }
    }
    
    public int BonusType {
        get { return bonusType; }
    }
    
    public int BonusRank {
        get { return bonusRank; }
    }
}
