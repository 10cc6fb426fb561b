/*
 * Base for ammo-fed weapons: a serializable Clip holds the rounds in the loaded clip plus whole
 * spare clips, and the weapon spends, reloads and refills them. Subclasses call ExpendAmmo once
 * per shot and use isClipEmpty and hasAmmo to refuse firing. DoReload moves spare rounds into the
 * clip and stamps the time that isReloading and canFire measure. OnAmmoExpend reports each spent
 * round, and OnAmmoEmpty reports that total ammo is zero.
 */
using System;
using UnityEngine;

public abstract class FireArm : GunComponent {
    public event AmmoHandler OnAmmoEmpty;

    public event AmmoHandler OnAmmoExpend;

    [Serializable]
    public class Clip {
        public int ammo = 20;

        public int size = 20;

        public int clips = 5;

        public int maxClips = 5;

        public int totalAmmo {
            get {
                // Counts spare clips as full: 5 clips of 20 plus 12 loaded gives 112.
                return (clips*size) + ammo;
            }
        }

        public int maxTotalAmmo {
            get {
                return maxClips*size;
            }
        }

        public void SetAmmo(int ammo) {
            if (size == 0) {
                throw new ArgumentException("Clip size should be set to greater then zero");
            }

            // With a single clip allowed, rounds go straight into the loaded clip, capped at size.
            if (maxClips == 1) {
                this.ammo = Mathf.Min(ammo, size);
                clips = 1;
            } else {
                // ammo / size is integer division. For 45 rounds with size 20 and maxClips 5:
                // clips = 2, extra = 5, loaded = 5, total 45. Reaching maxClips sets the loaded
                // clip to full whatever extra is.
                clips = Math.Min(maxClips, Mathf.CeilToInt(ammo/size));
                int extra = ammo%size;

                if (clips == maxClips) {
                    this.ammo = size;
                } else {
                    this.ammo = extra;
                }
            }
        }

        public void SetMaxAmmo(int ammo) {
            if (size == 0) {
                throw new ArgumentException("Clip size should be set to greater then zero");
            }

            // Integer division floors, so 50 rounds in clips of 20 allow 2 spare clips; existing
            // spares are trimmed to fit.
            maxClips = Mathf.FloorToInt(ammo/size);
            clips = Math.Min(maxClips, clips);
        }
    }

    [SerializeField]
    private Clip _clip = new Clip();

    [SerializeField]
    private float _reloadLength = 1f;

    private float _lastReloadTime;

    public float reloadLength {
        get {
            return _reloadLength;
        }

        set {
            _reloadLength = value;
        }
    }

    protected virtual void Start() {
        // Keeps inspector values in range: the loaded clip within its size and spares within
        // maxClips.
        _clip.ammo = Mathf.Min(_clip.ammo, _clip.size);
        _clip.clips = Mathf.Min(_clip.clips, _clip.maxClips);
    }

    public Clip clip {
        get {
            return _clip;
        }
    }

    public bool isReloading {
        get {
            return Time.time - _lastReloadTime < _reloadLength;
        }
    }

    public override bool canReload {
        get {
            // Reloading is offered only when the clip is not full and at least a full clip's worth
            // is held in total.
            return (_clip.ammo < _clip.size && !(_clip.totalAmmo < _clip.size));
        }
    }

    public override bool shouldReload {
        get {
            return isClipEmpty;
        }
    }

    public bool hasAmmo {
        get {
            return _clip.totalAmmo > 0;
        }
    }

    public bool hasClip {
        get {
            return _clip.clips > 0;
        }
    }

    public bool isClipEmpty {
        get {
            return _clip.ammo == 0;
        }
    }

    public override bool canFire {
        get {
            // Firing is allowed with rounds loaded, or once the reload length has passed since the
            // last reload.
            return !isClipEmpty || Time.time - _lastReloadTime > _reloadLength;
        }
    }

    public abstract bool isFiring {
        get;
    }

    public override bool DoReload() {
        if (!hasAmmo && !hasClip) {
            return false;
        }

        // Only an empty clip is reloaded; a partly used clip returns false.
        if (!isClipEmpty) {
            return false;
        }

        _lastReloadTime = Time.time;

        int totalAmmo = _clip.totalAmmo;

        // With 3 spare clips of 20 and an empty clip, the total is 60, so the clip is filled to 20
        // and 40 / 20 = 2 spares remain. With 15 in total, all 15 are loaded and spares drop to 0.
        if (_clip.totalAmmo > _clip.size) {
            _clip.ammo = _clip.size;
            _clip.clips = Mathf.CeilToInt((totalAmmo - _clip.size)/_clip.size);
        } else {
            _clip.ammo = _clip.totalAmmo;
            _clip.clips = 0;
        }

        return true;
    }

    protected void ExpendAmmo() {
        _clip.ammo--;

        // Spending from an empty clip clamps at zero and raises no OnAmmoExpend, but OnAmmoEmpty
        // still fires whenever the total is zero.
        if (_clip.ammo < 0) {
            _clip.ammo = 0;
        } else if (OnAmmoExpend != null) {
            OnAmmoExpend(this);
        }

        if (_clip.totalAmmo == 0 && OnAmmoEmpty != null) {
            OnAmmoEmpty(this);
        }
    }

    public void SetAmmo(int amount) {
        _clip.SetAmmo(amount);
    }

    public void SetAmmo(int current, int maxAmmo) {
        // SetMaxAmmo runs first, so SetAmmo distributes rounds against the new maxClips.
        _clip.SetMaxAmmo(maxAmmo);
        _clip.SetAmmo(current);

        Debug.Log(string.Format("Ammo: {0}, {1}", _clip.totalAmmo, _clip.maxTotalAmmo));
    }

    public void SetClip(int clips, int maxClips, int clipSize) {
        // The loaded clip is filled to the new size.
        _clip.ammo = clipSize;
        _clip.size = clipSize;
        _clip.clips = clips;
        _clip.maxClips = maxClips;
    }

    public void AddClip() {
        _clip.clips++;

        if (_clip.clips >= _clip.maxClips) {
            _clip.clips = _clip.maxClips;
        }
    }
}
