/*
 * Drives the tint, glow, scale bounce, sprite and animation of an image. Awake makes every
 * renderer in the hierarchy whose material name contains "hit_material" share one material
 * instance. It then reads that material's _TintColor as the normal color and shifts the object so
 * it lines up with the sprite's pixel grid. A base color is kept, while temp colors last until
 * ResetTempColor. Highlight pulses the tint toward a color and ends by restoring the normal color,
 * which also replaces any custom base color. Assigning ColorCoroutine stops the previous highlight
 * first.
 */
namespace game
{
	using System.Collections;
	using UnityEngine;
	using Object = UnityEngine.Object;

	public class HitImage : UnityEngine.MonoBehaviour
	{
    	private static readonly string MaterialName = "hit_material";
    	private static readonly string ShaderGlowParameterName = "_HighlightVisibility";
    	
		/// <summary>
		/// Static, but every Awake assigns it the same shader property id.
		/// </summary>
		private static int PropertyId;

		/// <summary>
		/// One instance shared by all matching renderers, so every tint and glow change affects
		/// them all at once.
		/// </summary>
		private Material _singleMaterial;
		private Color _baseColor = Color.gray;
		private Color _normalColor = Color.gray;
		private SpriteRenderer _spriteRenderer;
		private Animator _animator;
		private Coroutine _currentColorCoroutine;

		/// <summary>
		/// GenerateResources runs HighlightRoutine directly, not through this property, so a later
		/// Highlight does not stop that one.
		/// </summary>
		private Coroutine ColorCoroutine
		{
			get { return _currentColorCoroutine; }
			set
			{
				if (_currentColorCoroutine != null)
				{
					this.StopCoroutine(this.ColorCoroutine);
				}

				_currentColorCoroutine = value;
			}
		}

		public void GlowOn(float value)
		{
			_singleMaterial.SetFloat(ShaderGlowParameterName, value);
		}

		public Color GetNormalColor()
		{
			return _normalColor;
		}

		public void SetNormalColor()
		{
			this._baseColor = _normalColor;
			this.SetTintColor(this._baseColor);
		}

		public void SetBaseColor(Color c)
		{
			this._baseColor = c;
			this.SetTintColor(this._baseColor);
		}

		/// <summary>
		/// Doesn't touch _baseColor, so ResetTempColor can return to it.
		/// </summary>
		public void SetTempColor(Color c)
		{
			this.SetTintColor(c);
		}

		public void ResetTempColor()
		{
			this.SetTintColor(this._baseColor);
		}

		public void Highlight(Color color)
		{
			this.ColorCoroutine = this.StartCoroutine(this.HighlightRoutine(color));
		}

		public void JumpEffect()
		{
			this.StartCoroutine(this.MainImageJump());
		}

		public void SetSprite(Sprite sprite)
		{
			_spriteRenderer.sprite = sprite;
		}

		public void OnClickAnimation(bool interactionSuccess)
		{
		    if(interactionSuccess) JumpEffect();
		    else Highlight(Color.red);
		}

		public void PlayAnimation(string name, float speed = 1f)
		{
			if (_animator != null)
			{
				_animator.speed = speed;
			    _animator.Play(name);
			}
		}

		private void Awake()
		{
			PropertyId = Shader.PropertyToID("_TintColor");
			AddNodeMaterial(this.gameObject.transform);
			_normalColor = _singleMaterial.GetColor(PropertyId);

			_spriteRenderer = GetComponent<SpriteRenderer>();
			_animator = GetComponent<Animator>();
			NewPosition();
		}
			
		private void SetTintColor(Color c)
		{
			_singleMaterial.SetColor(PropertyId, c);
		}

		public void GenerateResourcesEffect()
		{
			this.StartCoroutine(this.GenerateResources());
		}

		public void DisableRenderers(bool disable)
		{
			foreach (var r in GetComponentsInChildren<Renderer>(true))
			{
				r.enabled = !disable;
			}
		}

		private IEnumerator GenerateResources()
		{
			yield return this.HighlightRoutine(Color.white);
			yield return this.MainImageJump();
		}

		private IEnumerator MainImageJump()
		{
			Vector3 startLocalScale = new Vector3(this.transform.localScale.x, this.transform.localScale.y, this.transform.localScale.z);
			const float A = -0.027283704f;
			float timePassed = 0f;
			const float timeInterval = 0.5f;
			while (timePassed < timeInterval)
			{
				timePassed += Time.deltaTime;
				// Scale is multiplied by 1 + A·sin(k·t) for half a second, then set back to the
				// exact starting scale.
				this.transform.localScale = startLocalScale * (1f + A * Mathf.Sin(25.132742f * timePassed));
				yield return null;
			}
			this.transform.localScale = startLocalScale;
			yield break;
		}

		private IEnumerator HighlightRoutine(Color color)
		{
			float amplitudeCoeff = 0.4f;
			
			// Three pulses of 0.7 s each, about 2.1 s in all.
			for (int i = 0; i < 3; i++)
			{
				float timePassed = 0f;
				float highlightTime = 0.7f;
				while (timePassed <= highlightTime)
				{
					timePassed += Time.deltaTime;
					// A parabola that is zero at 0 and at highlightTime and peaks midway. At t =
					// 0.35 it gives -0.35·(-0.35)/0.1225·0.4 = 0.4. Overshooting past 0.7 makes it
					// negative, and Color.Lerp clamps that to the normal color.
					float tintAmount = -timePassed * (timePassed - highlightTime) / Mathf.Pow(highlightTime / 2f, 2f) * amplitudeCoeff;
					this.SetTempColor(Color.Lerp(this._normalColor, color, tintAmount));
					yield return null;
				}
			}
			this.SetNormalColor();
			yield break;
		}

		private void AddNodeMaterial(Transform node)
		{
			var renderer = node.GetComponent<Renderer>();

			// Accessing renderer.material gives each renderer its own instance. The first match
			// becomes the shared material, and later matches are pointed at it.
			if (renderer && renderer.material.name.Contains(MaterialName))
			{
				if (this._singleMaterial != null)
				{
					renderer.material = this._singleMaterial;
				}
				else
				{
					_singleMaterial = renderer.material;
					// Renamed with the parent's name, so the object needs a parent.
					_singleMaterial.name = "hit_material for " + base.transform.parent.name;
				}
			}

			for (int i = 0; i < node.childCount; i++)
			{
				AddNodeMaterial(node.GetChild(i));
			}
		}

		private void NewPosition()
		{
			if (_spriteRenderer == null || _spriteRenderer.sprite == null)
			{
				return;
			}

			var currentSprite = _spriteRenderer.sprite;
			
			// Works in pixel units and removes the fractional remainder. E.g. with 100 pixels per
			// unit and zero size offsets, x = 1.234 becomes 123.4, the remainder 0.4 becomes 0.004
			// units, and x ends at 1.23.
			Vector3 pixelPosition = base.transform.position;
			pixelPosition *= currentSprite.pixelsPerUnit;
			pixelPosition += new Vector3(currentSprite.rect.size.x%2.5f,currentSprite.rect.size.y%2.5f);
			pixelPosition += new Vector3(currentSprite.rect.size.x%currentSprite.pivot.x,currentSprite.rect.size.y%currentSprite.pivot.y);

			// subPixelOffset is the sub-pixel remainder, converted back to world units before subtracting.
			Vector3 subPixelOffset = (pixelPosition - new Vector3( Mathf.Round(pixelPosition.x), Mathf.Round(pixelPosition.y), pixelPosition.z));
			subPixelOffset /= currentSprite.pixelsPerUnit;
			base.transform.position -= subPixelOffset;
		}
	}
}
