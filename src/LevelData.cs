/*
 * Serializable level description whose tiles array holds the grid row by row. Column and row
 * setters resize the array and fill empty slots through ValidateTiles. GetTilePosition turns an
 * index into a centred world position with odd columns staggered in z. The shift methods slide
 * content by one column or row only when the edge that would be dropped is all "Null".
 */
using UnityEngine;

public class LevelData : ScriptableObject {
	[System.Serializable]
	public class LevelTile {
		public string tileType		= string.Empty;
		public int rotation			= 0;
		public int variant			= 0;
		[System.NonSerialized]
		public HexTile tile			= null;
		public LevelTile() { rotation = 0; variant = 0; tile = null; tileType = "Null"; }
	}

	public string levelName		= "Level";
	public Arena.Season season	= Arena.Season.Summer;

	public string description			= string.Empty;
	public string helpString			= string.Empty;
	public string completeString		= string.Empty;
	public string completeSound			= string.Empty;

	public int par						= 20;

	public float cameraDistance			= 10.0f;
	public Vector3 cameraFocus			= Vector3.zero;

	public float posX					= 10.0f;
	public float posZ					= 10.0f;

	[SerializeField] int _columns		= 4;
	[SerializeField] int _rows			= 4;

	[HideInInspector]
	public int levelVersion				= 0;

	public int requiredStars			= 0;

	public HelpManager helpManager		= null;

	public LevelTile[] tiles			= null;

	public int berries {
		get {
			int res = 0;
			// Every entry in tiles must be non-null here.
			foreach( LevelTile t in tiles ) if( t.tileType == "BerryBush" ) res++;
			return res;
		}
	}

	public int columns {
		get { return _columns; }
		set {
			if( _columns == value ) return;
			// Every row gains or loses the offset cells at its end; index advances by the new
			// width because earlier rows are already resized. E.g. going from 4 to 5 columns
			// inserts at 4, 9, 14 and 19, and going from 4 to 3 removes at 3, 6, 9 and 12.
			int offset = value-_columns;
			int index = (offset<0 ? _columns-1 : _columns);
			_columns = value;
			for( int i=0; i<_rows; ++i ) {
				tiles = bbArrayUtility<LevelTile>.ResizedAt( tiles, index, offset );
				index += _columns;
			}
			ValidateTiles();
		}
	}

	public int rows {
		get { return _rows; }
		set {
			if( _rows == value ) return;
			_rows = value;
			// Rows are contiguous, so whole rows are added or cut at the end of the array.
			tiles = bbArrayUtility<LevelTile>.Resized( tiles, _rows*_columns );
			ValidateTiles();
		}
	}
	
	float _midX		= 0.0f;
	float _midZ		= 0.0f;

	public Vector3 GetTilePosition( int argIndex ) {

		// Subtracting half the span centres the grid on the origin, e.g. with 4 columns, _midX = 3
		// * 1.5 * 0.5 = 2.25, so column 0 sits at x = -2.25.
		_midX = (_columns - 1) * HexTile.kTileSpacing * 0.5f;
		_midZ = ((rows - 1) * HexTile.kTileHeight + HexTile.kTileHalfHeight) * 0.5f;

		int row, column;

		column = argIndex % _columns;
		row = (argIndex - column) / _columns;

		Vector3 rval = Vector3.zero;

		// Odd columns sit half a tile height further along z, which is why _midZ includes
		// kTileHalfHeight.
		float zExtra = ((column & 1) == 1) ? HexTile.kTileHalfHeight : 0.0f;

		rval.x = (column * HexTile.kTileSpacing)-_midX;
		rval.z = (row * HexTile.kTileHeight + zExtra)-_midZ;
		rval.y = 0.0f;

		return rval;
	}

	public bool IsValidLevel( out int argGirl, out int argCottage, out int argEmpty ) {
		argGirl = 0;
		argEmpty = 0;
		argCottage = 0;
		for( int i=0; i<tiles.Length; ++i ) {
			switch( tiles[i].tileType ) {
			case "Sprite": ++argEmpty; break;
			case "Girl": ++argGirl; break;
			case "Cottage": ++argCottage; break;
			}
		}
		// A level needs exactly one Girl, one Cottage and one Sprite.
		return argGirl == 1 && argCottage == 1 && argEmpty == 1;
	}

	public bool IsValidLevel() {
		int girls, cottages, empties;
		return IsValidLevel( out girls, out cottages, out empties );
	}

	void ValidateTiles() {
		for( int i=0; i<tiles.Length; ++i ) {
			if( tiles[i] == null ) {
				tiles[i] = new LevelTile();
				// Null slots become default LevelTiles of type "Null", so every index can be read
				// afterwards.
				if( tiles[i].tile != null ) DestroyImmediate( tiles[i].tile );
			}
		}
	}

	public void ShiftColumns( int argDirection ) {

		if( argDirection > 0 ) {
			for( int row=0; row<_rows; ++row ) {
				// The shift only happens when the last column is all "Null"; each row then gains a
				// slot at its start and loses its last cell.
				if( tiles[row*_columns+_columns-1].tileType != "Null" ) return;
			}
			for( int row=0; row<_rows; ++row ) {
				tiles = bbArrayUtility<LevelTile>.Inserted( tiles, row*_columns, null );
				tiles = bbArrayUtility<LevelTile>.Deleted( tiles, row*_columns+_columns, 1 );
			}
		} else {
			for( int row=0; row<_rows; ++row ) {
				if( tiles[row*_columns].tileType != "Null" ) return;
			}
			for( int row=0; row<_rows; ++row ) {
				tiles = bbArrayUtility<LevelTile>.Inserted( tiles, row*_columns+_columns, null );
				tiles = bbArrayUtility<LevelTile>.Deleted( tiles, row*_columns, 1 );
			}
		}

		ValidateTiles();
	}

	public void ShiftRows( int argDirection ) {

		if( argDirection > 0 ) {
			// The shift only happens when the last row is all "Null".
			for( int column=(_rows-1)*_columns; column<_rows*_columns; column++ ) {
				if( tiles[column].tileType != "Null" ) return;
			}
			tiles = bbArrayUtility<LevelTile>.Deleted( tiles, (_rows-1)*_columns, _columns );
			tiles = bbArrayUtility<LevelTile>.ResizedAt( tiles, 0, _columns );
		} else {
			// The shift only happens when the first row is all "Null".
			for( int column=0; column<_columns; column++ ) {
				if( tiles[column].tileType != "Null" ) return;
			}
			tiles = bbArrayUtility<LevelTile>.ResizedAt( tiles, _rows*_columns, _columns );
			tiles = bbArrayUtility<LevelTile>.Deleted( tiles, 0, _columns );
		}

		ValidateTiles();
	}

	void OnEnable() {
		// Assets with levelVersion 1 or less are set to an 8 by 8 grid through the setters, which
		// also resize tiles.
		if( levelVersion <= 1 ) {
			columns = 8;
			rows = 8;
		}
	}
}
