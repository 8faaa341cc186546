/*
 * Read-only history entry built from one map of the server reply, casting its planname, date and
 * name values to strings.
 */
using System;
using System.Collections.Generic;
using ScriptEngine;

public class SubscribeHistoryDto {
	private string planname;
	private string date;
	private string name;

	public SubscribeHistoryDto(IDictionary<string,object> data){
		this.planname = (string)data ["planname"];
		this.date = (string)data ["date"];
		this.name = (string)data ["name"];
	}

	public String PlanName {
		get {
			return planname;
		}
	}

	public String Date {
		get {
			return date;
		}
	}

	public String Name {
		get {
			return name;
		}
	}
}
