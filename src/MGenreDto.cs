/*
 * Holds one genre row: its id, a type and a sort value. All three are required integers read with
 * Convert.ToInt32.
 */
using System.Collections;
using System.Collections.Generic;
using System;

public class MGenreDto{
    private int genreId;
    private int type;
    private int sort;

    public MGenreDto(IDictionary<string, object> data){
		genreId		= Convert.ToInt32(data["id"]);
		type		= Convert.ToInt32(data["type"]);
		sort		= Convert.ToInt32(data["sort"]);
	}
    public int GenreId{
		get { return genreId; }
	}
    public int Type{
       get {return type;}
    }
    public int Sort{
       get {return sort;}
    }
}
