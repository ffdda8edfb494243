/*
 * Gives a fight number sprite cached access to its SpriteRenderer, looked up on first use.
 */
using UnityEngine;

public class FightNum : MonoBehaviour {
	private SpriteRenderer _spriteRenderer;
	
	public SpriteRenderer CurrentSpriteRenderer {
		get {
			if (_spriteRenderer == null) {
				_spriteRenderer = GetComponent<SpriteRenderer>();
			}
			return _spriteRenderer;
		}
	}
}
