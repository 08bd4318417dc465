/*
 * HexTile is the base behaviour for one hexagonal board cell. Assigning a type string replaces its
 * bit set of gameplay flags, and subclasses hook in through empty virtual methods such as
 * StartTile, TileJumped, ResolveTileAdjacencies, ValidTileAdjacency and UpdateTile. Awake applies
 * the inspector tileType, spawns a trim highlight and a queue icon under the graphic, then calls
 * StartTile. JumpTo moves the transform to the destination at once and animates the graphic from
 * the old spot, naming Jumped as the completion callback. Jumped bounces the neighbours, reorients
 * the trims around the shared sprite, resolves adjacencies and sends QueueUnlock to the arena.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("A Day in the Woods/HexTile")]
public class HexTile : MonoBehaviour {
	/// <summary>
	/// Type names as plain strings; the type setter switches on the same strings to assign flags,
	/// and isEmpty tests for "Sprite".
	/// </summary>
	public static string[] tileTypes = new string[] {
		"Null",
		"Sprite",
		"Bear",
		"BerryBush",
		"Boulder",
		"Bush",
		"CampFire",
		"Cottage",
		"Flowers",
		"Help",
		"Hive",
		"Ground",
		"Girl",
		"Rabbit",
		"ScaryTree",
		"Spider",
		"TreeStump",
		"Wolf",
		"WoodCutter"
	};

	/// <summary>
	/// Each flag is a distinct power of two, so the type setter can combine several; for example,
	/// Spider is Fixed | BlockGirl | BlockWoodcutter = 32 + 2 + 4 = 38.
	/// </summary>
	public const uint BlockBeast		= 1u << 0;
	public const uint BlockGirl			= 1u << 1;
	public const uint BlockWoodcutter	= 1u << 2;
	public const uint Collectable		= 1u << 3;
	public const uint DistractBeast		= 1u << 4;
	public const uint Fixed				= 1u << 5;
	public const uint SteerRotation		= 1u << 6;
	public const uint Goal				= 1u << 7;
	public const uint NoHighlight		= 1u << 8;
	public const uint RemovableObstacle	= 1u << 9;

	/// <summary>
	/// Each full size below is double its half size.
	/// </summary>
	public const float kTileHalfHeight	= 0.8660254f;
	public const float kTileHalfWidth	= 1f;

	public const float kTileHeight		= 1.7320508f;
	public const float kTileWidth		= 2.0f;

	/// <summary>
	/// Distance between neighbouring column centres along x, used by LevelData.GetTilePosition.
	/// </summary>
	public const float kTileSpacing		= 1.5f;

	protected int			_index			= -1;

	/// <summary>
	/// Copied into type in Awake; that copy is what sets _flags.
	/// </summary>
	public string tileType	= string.Empty;
	/// <summary>
	/// Nudge plays this only while _illegalSource is null, and it stores the source that is
	/// returned.
	/// </summary>
	public string illegalSound = string.Empty;
	public string jumpSound;
	public string landSound;

	/// <summary>
	/// Assigned from outside through adjacent; Jumped, TestTileAdjacencies and HexWoodCutter
	/// iterate it directly, so it must be set before they run.
	/// </summary>
	protected HexTile[]		_adjacent		= null;
	protected bool			_disabled		= false;
	/// <summary>
	/// Only the type setter writes this, deriving it entirely from _type.
	/// </summary>
	protected uint			_flags			= 0u;
	protected string		_state			= string.Empty;
	protected GameObject	_graphicTrim	= null;
	/// <summary>
	/// Written by Rotate and compared against the graphic's rotation in JumpTo to decide whether a
	/// turn is animated.
	/// </summary>
	protected Quaternion	_targetRotation = Quaternion.identity;
	protected string		_type			= "Null";
	protected Trim			_trim			= Trim.None;
	protected int			_variant		= 0;
	/// <summary>
	/// Progress from 0 to 1 of the trim fade from _currentColor to _targetColor. The trim setter
	/// resets it to 0, and starting at 1 means no fade runs until a trim is set.
	/// </summary>
	protected float			_fadePhase		= 1.0f;
	protected Color			_targetColor	= Color.clear;
	protected Color			_currentColor	= Color.clear;
	/// <summary>
	/// Number of queued entries on this tile; the queue icon shows while it is above zero.
	/// </summary>
	protected int			_queue			= 0;
	protected GameObject	_queueIcon		= null;
	protected AudioSource	_illegalSource	= null;

	public static HexCottage	cottage		= null;
	/// <summary>
	/// The empty cell that isMovable excludes and that RotateTrims aims neighbour trims at.
	/// </summary>
	public static HexEmpty		sprite		= null;
	public static HexTile		lastMovedTile= null;

	/// <summary>
	/// Filled by TestTileAdjacencies with both tiles of each failing pair, without duplicates;
	/// nothing in this class clears it.
	/// </summary>
	public static HexTile[]	conflicts	= null;

	/// <summary>
	/// The trim setter maps each state to a colour and a texture offset on the trim material.
	/// </summary>
	public enum Trim {
		None,
		Edit,
		Conflict,
		ConflictOver,
		Valid,
		ValidOver
	};

	/// <summary>
	/// Values 0 to 5 select one region within a season's block of six atlas regions.
	/// </summary>
	public enum GroundVariant {
		Dirt1 = 0,
		Dirt2,
		Dirt3,

		Grass1 = 3,
		Grass2,
		Grass3
	};

	public static TileActionFunc[]	actions		= null;
	public delegate void TileActionFunc();
	public static void AddAction( TileActionFunc function ) {
		actions = bbArrayUtility<TileActionFunc>.AppendedUniqueReference( actions, function );
	}

	public GameObject	graphic			= null;
	public GroundVariant groundVariant	= GroundVariant.Dirt1;
	public AtlasData	atlasData		= null;

	public HexTile[] adjacent {
		get { return _adjacent; }
		set { _adjacent = value; }
	}

	public bool allowHighlight {
		get { return (_flags & NoHighlight) == 0u; }
	}

	public bool disabled {
		get { return _disabled; }
	}

	public uint flags {
		get { return _flags; }
	}

	public bool isEmpty {
		get { return _type == "Sprite"; }
	}

	public bool isHazard {
		get { return (_flags & BlockGirl) > 0u; }
	}

	/// <summary>
	/// For example, a Wolf (BlockGirl | SteerRotation) is movable, but a Boulder (Fixed) is not,
	/// and neither is whichever tile is the shared sprite.
	/// </summary>
	public bool isMovable {
		get { return (_flags & Fixed) == 0u && (sprite != this); }
	}

	public virtual bool playJump {
		get { return true; }
	}

	public virtual bool playLand {
		get { return true; }
	}
	
	public string state {
		get { return _state; }
		// SetState runs before _state is overwritten, so an override can still read the previous
		// value.
		set { SetState( value ); _state = value; }
	}

	public Trim trim {
		get { return _trim; }
		set {
			// A NoHighlight type is forced to None and its trim object hidden, whatever value is
			// assigned.
			if( !allowHighlight ) {
				_trim = Trim.None;
				if( _graphicTrim ) _graphicTrim.active = false;
				return;
			}
			// Without a trim object nothing is stored, and assigning the current value again does
			// not restart the fade.
			if( !_graphicTrim || _trim == value )
				return;
			_trim = value;
			// Immovable tiles cannot show Edit or Valid: Edit becomes ConflictOver and Valid
			// becomes Conflict, so the stored trim can differ from the value assigned.
			if( _trim == Trim.Edit ) {
				if( !isMovable ) {
					_trim = Trim.ConflictOver;
				}
			} else if( _trim == Trim.Valid && !isMovable ) {
				_trim = Trim.Conflict;
			}

			Renderer r = _graphicTrim.renderer;
			if( r == null )
				return;
			// The fade starts from the colour now on the material, so a change made mid-fade
			// carries on from where it was instead of jumping.
			_currentColor = r.material.color;
			switch( _trim ) {
			case Trim.None:
				_targetColor = new Color( 0f, 0f, 0f, 0f );
				r.material.mainTextureOffset = new Vector2( 0f, 0f );
				break;
			case Trim.Edit:
				_targetColor = new Color( 0f, 1f, 0f, 0.3f );
				r.material.mainTextureOffset = new Vector2( 0f, 0f );
				break;
			case Trim.Conflict:
				_targetColor = new Color( 0.5f, 0f, 0f, 0.3f );
				r.material.mainTextureOffset = new Vector2( 0f, 0.5f );
				break;
			case Trim.ConflictOver:
				_targetColor = new Color( 1f, 0f, 0f, 0.3f );
				r.material.mainTextureOffset = new Vector2( 0f, 0.5f );
				break;
			case Trim.Valid:
				_targetColor = new Color( 0.3f, 0.6f, 1f, 0.3f );
				r.material.mainTextureOffset = new Vector2( 0.5f, 0.5f );
				break;
			case Trim.ValidOver:
				_targetColor = new Color( 1f, 0.5f, 0f, 0.3f );
				r.material.mainTextureOffset = new Vector2( 0f, 0.5f );
				break;
			default: break;
			}
			_fadePhase = 0.0f;
		}
	}

	public string type {
		get { return _type; }
		set {
			_type = value;
			// Each assignment replaces _flags wholesale; unlisted strings such as "Sprite" or
			// "Ground" get 0, which leaves them movable and highlightable.
			switch( _type ) {
			case "Null":			_flags = NoHighlight | Fixed;						break;
			case "Basket":			_flags = Fixed | Collectable;						break;
			case "Bear":			_flags = BlockGirl | BlockWoodcutter | SteerRotation;break;
			case "BerryBush":		_flags = Fixed | Collectable | RemovableObstacle;	break;
			case "Boulder":			_flags = Fixed;										break;
			case "Bush":			_flags = Fixed | RemovableObstacle;					break;
			case "CampFire":		_flags = Fixed | BlockBeast;						break;
			case "Cottage":			_flags = Goal | Fixed;								break;
			case "Flowers":			_flags = Fixed | Collectable;						break;
			case "Girl":			_flags = SteerRotation;								break;
			case "Help":			_flags = Fixed;										break;
			case "Hive":			_flags = DistractBeast | BlockWoodcutter;			break;
			case "Rabbit":			_flags = SteerRotation | DistractBeast;				break;
			case "ScaryTree":		_flags = Fixed | BlockGirl | RemovableObstacle;		break;
			case "Spider":			_flags = Fixed | BlockGirl | BlockWoodcutter;		break;
			case "TreeStump":		_flags = Fixed | RemovableObstacle;					break;
			case "Wolf":			_flags = BlockGirl | SteerRotation;					break;
			case "WoodCutter":		_flags = SteerRotation;								break;
			default:				_flags = 0u;										break;
			}
		}
	}

	public int variant {
		get { return _variant; }
		set {
			int count = ObjectRegistry.GetVariantCount( type.ToString() );

			// With one or no variants the stored value is 1; otherwise the value wraps into
			// 0..count-1, e.g. with count 3, -1 becomes 2 and 7 becomes 1.
			if( count <= 1 ) {
				_variant = 1;
			} else if( count > 1 ) {
				_variant = value;
				while( variant < 0 && count > 0 ) _variant += count;
				_variant = _variant % count;
			}

			// Reassigning the unchanged type string recomputes _flags.
			type = _type;
		}
	}
	
	/// <summary>
	/// Resets every arena tile's trim to identity, then turns each sprite neighbour's trim toward
	/// the sprite along the ground plane (y zeroed) with a fixed 60 degree yaw added.
	/// </summary>
	public static void RotateTrims() {
		
		foreach( HexTile tile in Arena.Instance.Tiles ) {
			if( tile._graphicTrim != null ) tile._graphicTrim.transform.rotation = Quaternion.identity;
		}

		if( sprite != null ) {
			foreach( HexTile tile in sprite.adjacent ) {
				if( tile._graphicTrim != null && sprite != null ) tile._graphicTrim.transform.rotation = Quaternion.
					Euler( 0.0f, 60.0f, 0.0f ) * Quaternion.LookRotation( Vector3.Scale( sprite.transform.position - 
					tile.transform.position, new Vector3( 1.0f, 0.0f, 1.0f ) ) );
			}
		}
	}

	public static bool TestAdjacentTiles( HexTile argTile1, HexTile argTile2 ) {
		// Both sides must accept the pair; because && short-circuits, argTile2's check and any
		// nudge it causes are skipped once argTile1 refuses.
		return ( argTile1.ValidTileAdjacency( argTile2 ) && argTile2.ValidTileAdjacency( argTile1 ) );
	}

	void Awake() {

		// Must come first, since the NoHighlight test below reads the flags this sets.
		type = tileType;
		_queue = 0;

		if( (_flags & NoHighlight) == 0u ) {
			_graphicTrim = ObjectRegistry.Spawn( "Trim" );
			if( _graphicTrim != null ) {
				_graphicTrim.transform.parent = graphic.transform;
				_graphicTrim.transform.localPosition = Vector3.zero;
				_graphicTrim.transform.localRotation = Quaternion.identity;
				// Starts clear, so the trim stays invisible until a trim state is assigned.
				_graphicTrim.renderer.material.color = Color.clear;
			}

			_queueIcon = ObjectRegistry.Spawn( "Queue" );
			if( _queueIcon != null ) {
				// The icon hangs under the trim object and starts hidden until QueueAdd raises the
				// count.
				_queueIcon.transform.parent = _graphicTrim.transform;
				_queueIcon.transform.localPosition = Vector3.zero;
				_queueIcon.transform.localRotation = Quaternion.identity;
				_queueIcon.SetActiveRecursively( false );
			}

			_trim = Trim.None;
		}

		// StartTile runs after the type, the flags and the highlight objects exist.
		StartTile();
	}

	IEnumerator Jumped() {
		if( playLand ) {
			SoundRegistry.PlayOneShotAtPoint( landSound, transform.position, 1.0f );
		}
		// Every neighbour gets TileJumped; movable, non-empty neighbours with a graphic bounce up
		// 0.025 to 0.05 units over 0.05 to 0.1 s, after a delay of up to 0.1 s.
		foreach( HexTile tile in adjacent ) {

			tile.TileJumped();

			if( tile.isEmpty || !tile.isMovable )
				continue;

			float r = Random.value * 0.5f + 0.5f;
			if( tile.graphic != null ) {
				Vector3[] knots = new Vector3[] {
					tile.transform.position,
					tile.transform.position + Vector3.up * (r * 0.05f),
					tile.transform.position
				};
				Hashtable path = new Hashtable();
				path.Add( "path", knots );
				path.Add( "time", 0.1f * r );
				path.Add( "easetype", "linear" );
				path.Add( "delay", 0.1f * Random.value );
				iTween.MoveTo( tile.graphic, path );
			}
			// Plays at this tile's position once for each movable, non-empty neighbour, whether or
			// not that neighbour has a graphic.
			SoundRegistry.PlayOneShotAtPoint( "genericTileLand", transform.position, 1.0f );
		}

		TileJumped();

		RotateTrims();

		// ResolveTileAdjacencies runs 0.15 s after the landing effects start, and the arena's
		// QueueUnlock is sent only after it.
		yield return new WaitForSeconds( 0.15f );
		ResolveTileAdjacencies();

		Arena.Instance.gameObject.SendMessage( "QueueUnlock" );
	}

	public void JumpTo( HexTile argDestinationTile ) {
		Vector3 start = transform.position;
		// The facing is measured from the old position, before the transform moves.
		Rotate( argDestinationTile.transform.position-start );

		bool moved = !Approximately( transform.position, argDestinationTile.transform.position );
		bool rotated = graphic != null && !Approximately( graphic.transform.rotation, _targetRotation );

		// With no graphic, or no change of place or rotation, nothing moves and the queue count is
		// left alone.
		if( graphic == null || (!moved && !rotated) )
			return;

		// From here the tile already sits at the destination; path[2] reads the graphic's position
		// after this move, and MoveFrom animates the graphic from start to there.
		transform.position = argDestinationTile.transform.position;

		QueueRemove();

		if( playJump ) {
			SoundRegistry.PlayOneShotAtPoint( jumpSound, transform.position, 1.0f );
		}

		// The base time of 0.18 to 0.22 s is divided by the queue length clamped to 1 to 3, e.g.
		// 0.2 / 3 is about 0.067 s with three or more queued moves.
		float time = Random.Range( 0.18f, 0.22f ) / Mathf.Clamp( Arena.Instance.QueueLength, 1, 3 );
		if( moved ) {
			Vector3[] path = new Vector3[3];
			path[0] = start;
			path[2] = graphic.transform.position;
			// The middle knot is the midpoint raised 0.5 units plus up to 0.25 units of random
			// jitter, which gives an arc.
			path[1] = ( path[0] + path[2] ) * 0.5f + Vector3.up * 0.5f + Random.insideUnitSphere * 0.25f;
			Hashtable ht = new Hashtable();
			ht.Add( "path", path );
			ht.Add( "time", time );
			ht.Add( "easetype", "linear" );
			ht.Add( "oncompletetarget", gameObject );
			// Jumped is hooked only when the tile moved; a rotation alone never triggers it.
			ht.Add( "oncomplete", "Jumped" );
			iTween.MoveFrom( graphic, ht );
		}
		if( rotated ) {
			iTween.RotateTo( graphic, _targetRotation.eulerAngles, time );
		}
	}

	public virtual void Nudge() {
		if( graphic != null ) {
			iTween.PunchPosition( graphic, Vector3.up, 0.5f );
			if( _illegalSource == null ) {
				_illegalSource = SoundRegistry.PlayOneShotAtPoint( illegalSound, transform.position, 1.0f );
			}
		}
	}

	/// <summary>
	/// Only SteerRotation types face argDirection; for other types the target is the tile's current
	/// rotation.
	/// </summary>
	public virtual void Rotate( Vector3 argDirection ) {
		
		_targetRotation = transform.rotation;
		
		if( (flags & SteerRotation) > 0u ) {
			_targetRotation = Quaternion.LookRotation( argDirection, Vector3.up );
		}
	}

	public void QueueAdd() {
		_queue++;
		if( _queueIcon != null ) _queueIcon.SetActiveRecursively( _queue > 0 );
	}

	public void QueueRemove() {
		// The count is kept at zero or above.
		if( _queue > 0 ) _queue--;
		if( _queueIcon != null ) _queueIcon.SetActiveRecursively( _queue > 0 );
	}

	public virtual void ResolveTileAdjacencies() {}
	
	public virtual void SetState( string argState ) {}

	public void SetBaseTextureEd( Arena argArena, Arena.Season season ) {
		if( argArena != null && graphic != null && graphic.renderer != null ) {
			// Cloning the shared material keeps the offset change from reaching other renderers
			// that use the original.
			graphic.renderer.sharedMaterial = (Material)Instantiate( graphic.renderer.sharedMaterial );
			// Regions come in blocks of six per season, e.g. season 2 with Grass1 (3) gives region
			// 15.
			int i = (int)season * 6 + (int)groundVariant;
			graphic.renderer.sharedMaterial.mainTextureOffset = 
					new Vector2( atlasData.regions[i].x, atlasData.regions[i].y );
			graphic.renderer.sharedMaterial.mainTextureScale = 
					new Vector2( atlasData.regions[i].width, atlasData.regions[i].height );
		}

		TileSetSeason( season );
	}
	
	public void SetBaseTexture() {
		if( Arena.Instance != null && graphic != null && graphic.renderer != null ) {
			int i = (int)Arena.Instance.CurrentSeason * 6 + (int)groundVariant;
			graphic.renderer.material.mainTextureOffset = 
					new Vector2( atlasData.regions[i].x, atlasData.regions[i].y );
			graphic.renderer.material.mainTextureScale = 
					new Vector2( atlasData.regions[i].width, atlasData.regions[i].height );
		}

		// This runs even when the texture step is skipped, so Arena.Instance must exist.
		TileSetSeason( Arena.Instance.CurrentSeason );
	}

	public virtual void StartTile() {}

	public virtual void TileJumped() {}

	public virtual void TileSetSeason( Arena.Season season ) {}

	void Update() {
		if( _graphicTrim != null ) {
			if( _fadePhase < 1.0f ) {
				// The fade advances by deltaTime / 0.2, so it completes in 0.2 s.
				_fadePhase = Mathf.Clamp01( _fadePhase + Time.deltaTime / 0.2f );
				_graphicTrim.renderer.material.color = Color.Lerp(
						_currentColor, _targetColor,
						_fadePhase );
			}
			// A trim whose alpha has dropped to 0.01 or below is not drawn.
			_graphicTrim.renderer.enabled = _graphicTrim.renderer.material.color.a > 0.01f;
		}
		UpdateTile();
	}
	public virtual void UpdateTile() {}

	public virtual bool ValidTileAdjacency( HexTile argTile ) { return true; }
	
	public bool TestTileAdjacencies() {
		bool valid = true;
		// Every neighbour is checked rather than stopping at the first failure, so all conflicting
		// pairs are recorded.
		foreach( HexTile tile in _adjacent ) {
			if( !TestAdjacentTiles( this, tile ) ) {
				valid = false;

				HexTile.conflicts = bbArrayUtility<HexTile>.AppendedUniqueReference( HexTile.conflicts, this );
				HexTile.conflicts = bbArrayUtility<HexTile>.AppendedUniqueReference( HexTile.conflicts, tile );

			}
		}
		return valid;
	}

	static bool Approximately( Vector3 vec1, Vector3 vec2 ) {
		return Mathf.Approximately( vec1.x, vec2.x ) && 
				Mathf.Approximately( vec1.y, vec2.y ) && 
				Mathf.Approximately( vec1.z, vec2.z );
	}
	
	static bool Approximately( Quaternion quat1, Quaternion quat2 ) {
		// Rotations count as equal when the angle between them is approximately zero degrees.
		return Mathf.Approximately( Quaternion.Angle( quat1, quat2 ), 0.0f );
	}
}
