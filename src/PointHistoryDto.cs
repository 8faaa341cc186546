/*
 * Holds one point-history entry built from a deserialized JSON object and exposes its fields
 * read-only.
 */
using System;
using System.Collections.Generic;

public class PointHistoryDto 
{
  private int type;
  private int data;
  private int freePoint;
  private int chargePoint;
  private string date;
  private string name;

	/// <summary>
	/// Every key must be present, or the indexer throws. Date and name must be strings or null, or
	/// the casts fail. A null numeric value becomes 0 through Convert.ToInt32.
	/// </summary>
	public PointHistoryDto(IDictionary<string, object> data)
  {
    this.type = Convert.ToInt32(data["type"]);
    this.data = Convert.ToInt32(data["data"]);
    this.freePoint = Convert.ToInt32(data["free_point"]);
    this.chargePoint = Convert.ToInt32(data["charge_point"]);
    this.date = (string)data["date"];
    this.name = (string)data["name"];
	}

  public int Type {
    get { return this.type; }
  }
  
  public int Data {
    get { return this.data; }
  }
  
  public int FreePoint {
    get { return this.freePoint; }
  }
  
  public int ChargePoint {
    get { return this.chargePoint; }
  }

  public string Date {
    get { return this.date; }
  }

  public string Name {
    get { return this.name; }
  }
}
