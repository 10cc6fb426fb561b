/*
 * A pickup that a PlayerCollector claims on trigger contact and that also removes itself after a
 * randomized lifetime. Start fixes the lifetime and the spawn time, and Update measures against
 * them, fading the renderer's materials near the end. Despawn either destroys the object or only
 * deactivates it, depending on _selfDestroy.
 */
using UnityEngine;

public class Collectable : Item {

	private Renderer _renderer;
	private float _spawnTime;
	private float _despawnLength;

	[SerializeField]
	private bool _despawn = true;
	[SerializeField] 
	private float _despawnTimer = 5.0f;

	// greater the variant, the greater the variation
	[SerializeField] 
	private float _despawnVariant = 1.0f;

	[SerializeField] 
	private bool _fadeOut = true;

	[SerializeField] 
	private float _fadeSpeed = 1.0f;

	[SerializeField] 
	private bool _selfDestroy = true;

	// Access methods
	public bool willDespawn {

		get {
			return _despawn;
		}
		set {
			_despawn = value;
		}

	}

	public bool fadeOut {
		
		get {
			return _fadeOut;
		}
		set {
			_fadeOut = value;
		}
		
	}

	public bool isSelfDestroy {
		
		get {
			return _selfDestroy;
		}
		set {
			_selfDestroy = value;
		}
		
	}

	public virtual void Collect () {

		Despawn();

	}

	protected virtual void Awake () {

		_renderer = renderer;

		if(!_renderer){

			_renderer = this.GetComponentInChildren<Renderer>();

		}

	}

	// Use this for initialization
	protected virtual void Start () {

		float halfVariant = _despawnVariant * 0.5f;

		// The variant is the full spread centred on the timer: a timer of 5 with a variant of 1
		// gives a lifetime anywhere from 4.5 to 5.5 seconds.
		_despawnLength = _despawnTimer + Random.Range(-halfVariant, halfVariant);
		_spawnTime = Time.time;

	}

	private void Despawn () {

		if(_selfDestroy){

			Destroy(gameObject);

		} else {

			gameObject.SetActive(false);
		}

	}

	// Update is called once per frame
	protected virtual void Update () {

		if(_despawn == false){

			return;		

		}

		float timeAlive = Time.time - _spawnTime;

		// Fading covers the last _fadeSpeed seconds at _fadeSpeed alpha per second; with the
		// default 1, alpha drops by about one over the final second before removal.
		if(timeAlive > _despawnLength - _fadeSpeed ){
						
			if(timeAlive >= _despawnLength){
							
				Despawn();
				
			} else if(_fadeOut){
			
				foreach(Material currentMaterial in this._renderer.materials){

					Color currentColor = currentMaterial.color;
					
					currentColor.a -= this._fadeSpeed * Time.deltaTime;
					
					if(currentColor.a < 0.0f){
						
						currentColor.a = 0.0f;
						
					}
					
					currentMaterial.color = currentColor;

				}

			}
		
		}

	}

	private void OnTriggerEnter(Collider other) {
		
		// The collider may sit on a part of the player, so the component is sought on the hit
		// object first and then among its children.
		PlayerCollector collector = other.GetComponent<PlayerCollector>();
		
		if(!collector){
			
			collector = other.GetComponentInChildren<PlayerCollector>();
			
			if(!collector){
				
				return;
				
			}
			
		}
		
		collector.Collect(this);

	}

}
