/*
 * Drives a marker's Animator from selection, overlap and footprint size. SetSelected plays a
 * "GREEN_" or "GREEN_UNMOV_" state and the isOverlap setter plays a "RED_" state, each suffixed
 * with the size code last set by SetSize (default 2). Awake must run before either, since it
 * fetches the Animator.
 */
using UnityEngine;

public class Marker : MonoBehaviour
{
	public struct Size
	{
		public int x;
		public int z;
		public Size( int x_, int z_ )
		{
			x = x_;
			z = z_;
		}
	}

	private bool isInitialized;
	private bool _isSelected;
	private Animator animator;
	private bool _isOverlap;
	private int size = 2;

	public Size size_ = new Size( 2, 2 );

	private void Awake()
	{
		animator = GetComponent<Animator>();
	}

	public void SetSelected( bool isSelected ){
		if (isSelected != _isSelected || ! isInitialized) {

			string s = size.ToString();

			string str = string.Empty;
			if(isSelected)
			{
				str = "GREEN_" + s;
			}
			else
			{
				str = "GREEN_UNMOV_" + s;
			}
			// Skipping an already-current state avoids restarting it; a fresh play starts halfway
			// through (normalized time 0.5).
			if (! animator.GetCurrentAnimatorStateInfo(0).IsName(str))
			{
				animator.Play( str, 0, 0.5f );
			}
		}
		// Stored even when no animation was played.
		_isSelected = isSelected;
	}

	public void SetSize( int id )
	{
		size_ = getSizeFromID( id );
		// Square footprints give one digit, e.g. 4x4 gives 4; others combine both, e.g. 3x5 gives
		// 10*3+5 = 35.
		if( size_.x == size_.z )
		{
			size = size_.x;
		}
		else
		{
			size = 10 * size_.x + size_.z;
		}
	}

	/// <summary>
	/// Any id not listed falls back to 2x2.
	/// </summary>
	public static Size getSizeFromID( int id )
	{
		Size s = new Size (2, 2);
		switch (id)
		{
		case 0:
		case 500:
		case 501:
			s = new Size (6, 6);
			break;
		case 50:
		case 58:
		case 59:
			s = new Size (4, 4);
			break;
		case 100:
		case 101:
		case 102:
		case 103:
		case 104:
			s = new Size (3, 5);
			break;
		case 2:
		case 3:
			s = new Size (3, 3);
			break;
		case 5:
		case 6:
		case 502:
		case 503:
		case 504:
		case 700:
			s = new Size (4, 4);
			break;
		case 8:
		case 9:
		case 13:
		case 14:
		case 15:
		case 16:
		case 24:
		case 25:
		case 53:		
			s = new Size (3, 3);
			break;
		case 20:
		case 21:
		case 200:
			s = new Size (2, 2);
			break;
		default:
			s = new Size (2, 2);
			break;
		}
		return s;
	}

	public bool isOverlap
	{
		get
		{
			return _isOverlap;
		}
		set
		{
			// Replays only on change; clearing overlap plays "RED_NONE".
			if( _isOverlap != value )
			{
				_isOverlap = value;
				string s = size.ToString();
				if(_isOverlap)
				{
					animator.Play( "RED_" + s );
				}
				else
				{
					animator.Play( "RED_NONE" );
				}
			}
		}
	}


}
