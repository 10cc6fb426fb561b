/*
 * Exercises firearms, projectiles, melee strikes, health and hit volumes by building prefabs and
 * objects through the Host, holding mouse buttons or keys, and advancing time. Firearms and guns
 * are assembled on an inactive owner, their private fields written with Host.SetField, and the
 * owner is activated only once wired, after which mouse buttons fire and R reloads. Results are
 * read back through clip counts, event counters, live object counts from Count, and Health's
 * private _points through Points. Melee tests share Strike, Arm and Attack: a strike is set up
 * inactive, given a MeleeController and MeleeInput, activated, then triggered by a short
 * LeftControl press.
 */
using UnityEngine;
using Xunit;
using static TestScene;

public class CombatTests
{
    public CombatTests() { Host.Reset(); }

    #region Scene helpers

    /// <summary>Fired rounds that don't touch anything (pellets spawn overlapping), or solid ones.</summary>
    private static GameObject BulletPrefab(float speed, bool solid = false)
    {
        // Rounds sit on layer 2 with a 0.05 radius sphere and no gravity, so they fly straight;
        // detectCollisions follows solid.
        GameObject prefab = Host.CreatePrefab("Bullet");
        Rigidbody body = prefab.AddComponent<Rigidbody>();
        body.useGravity = false;
        body.detectCollisions = solid;
        prefab.layer = 2;
        prefab.AddComponent<SphereCollider>().radius = 0.05f;
        Host.SetField(prefab.AddComponent<Bullet>(), "_speed", speed);
        return prefab;
    }

    private static GameObject FlamePrefab()
    {
        // Flames use a larger 0.25 radius sphere, also on layer 2 with gravity off.
        GameObject prefab = Host.CreatePrefab("Flame");
        prefab.layer = 2;
        prefab.AddComponent<Rigidbody>().useGravity = false;
        prefab.AddComponent<SphereCollider>().radius = 0.25f;
        prefab.AddComponent<Flame>();
        return prefab;
    }

    /// <summary>An inactive object holding the firearm with a one-clip-size of rounds and spare clips.</summary>
    private static T MakeFirearm<T>(GameObject owner, GameObject projectile, int rounds, int spareClips) where T : FireArm
    {
        T firearm = owner.AddComponent<T>();
        Host.SetField(firearm, "_projectile", projectile);
        // The rounds count is the loaded ammunition and, in these tests, also what a reload
        // refills to: 2 rounds reload to 2 and 3 to 3.
        firearm.SetClip(spareClips, 5, rounds);
        return firearm;
    }

    /// <summary>A gun with WeaponInput on Fire1/Fire2/R; the firearms live on the same object.</summary>
    private static GunController MakeGun(GameObject owner, FireArm primary, FireArm secondary, bool dualFire)
    {
        GunController gun = owner.AddComponent<GunController>();
        Host.SetField(gun, "_primary", primary);
        Host.SetField(gun, "_secondary", secondary);
        gun.allowDualFire = dualFire;
        owner.AddComponent<WeaponInput>()._weapon = gun;
        // Activation comes last so the controller and input start with both firearms and the
        // weapon link already set.
        owner.SetActive(true);
        return gun;
    }

    private static GameObject Box(string name, Vector3 at, Vector3 size)
    {
        GameObject box = new GameObject(name);
        box.transform.position = at;
        box.AddComponent<BoxCollider>().size = size;
        return box;
    }

    private static float Points(Health health)
    {
        return (float)Host.GetField(health, "_points");
    }

    private static int Count<T>() where T : Object
    {
        // Counts live objects of the type; destroyed ones drop out, which is how the tests see
        // rounds that have expired.
        return Object.FindObjectsOfType(typeof(T)).Length;
    }

    #endregion Scene helpers

    #region Firearms

    [Fact]
    public void AutomaticFiresWhileHeldSpendsTheClipAndReloadsOnR()
    {
        GameObject owner = new GameObject("Gun");
        owner.SetActive(false);
        AutomaticFirearm rifle = MakeFirearm<AutomaticFirearm>(owner, BulletPrefab(10f), 2, 1);
        GunController gun = MakeGun(owner, rifle, null, false);
        int fired = 0, expended = 0, empty = 0;
        gun.OnFired += g => fired++;
        gun.OnAmmoExpend += f => expended++;
        gun.OnAmmoEmpty += f => empty++;

        // Holding fire for a second empties the 2-round clip: 2 expended, no empty event yet, and
        // 2 bullets in the scene.
        Host.SetMouseButton(0, true);
        Host.Run(1f);
        Host.SetMouseButton(0, false);
        Host.Step();

        Assert.True(fired > 0);
        Assert.Equal(2, expended);
        Assert.Equal(0, empty);
        Assert.Equal(2, Count<Bullet>());
        Assert.True(rifle.isClipEmpty);

        // R loads the single spare, 2 rounds, leaving no clips; another second of fire spends
        // those too, and this time OnAmmoEmpty is raised, once.
        Press(KeyCode.R);
        Assert.Equal(2, rifle.clip.ammo);
        Assert.Equal(0, rifle.clip.clips);

        Host.SetMouseButton(0, true);
        Host.Run(1f);
        Assert.Equal(4, expended);
        Assert.Equal(1, empty);
        Assert.Equal(4, Count<Bullet>());
    }

    [Fact]
    public void SemiAutomaticFiresOncePerPull()
    {
        GameObject owner = new GameObject("Pistol");
        owner.SetActive(false);
        SemiAutomaticFirearm pistol = MakeFirearm<SemiAutomaticFirearm>(owner, BulletPrefab(10f), 5, 0);
        MakeGun(owner, pistol, null, false);
        // Half a second passes before the first pull; then a full second held costs only one
        // round, and a new pull after release costs one more, 5 to 4 to 3.
        Host.Run(0.5f);

        Host.SetMouseButton(0, true);
        Host.Run(1f);
        Host.SetMouseButton(0, false);
        Host.Run(0.1f);
        Assert.Equal(4, pistol.clip.ammo);

        Host.SetMouseButton(0, true);
        Host.Run(0.1f);
        Assert.Equal(3, pistol.clip.ammo);
        Assert.Equal(2, Count<Bullet>());
    }

    [Fact]
    public void ScatterFiresItsShotsForOneRound()
    {
        GameObject owner = new GameObject("Shotgun");
        owner.SetActive(false);
        ScatterFirearm shotgun = MakeFirearm<ScatterFirearm>(owner, BulletPrefab(10f), 4, 0);
        // One pull spends one round, 4 to 3, yet spawns 6 pellets, each within about 26 degrees of
        // forward since the dot product must exceed 0.9.
        shotgun.shots = 6;
        MakeGun(owner, shotgun, null, false);

        Host.SetMouseButton(0, true);
        Host.Run(0.3f);

        Assert.Equal(3, shotgun.clip.ammo);
        Assert.True(shotgun.isFiring);
        Assert.Equal(6, Count<Bullet>());
        foreach (Bullet pellet in Object.FindObjectsOfType(typeof(Bullet))) {
            Assert.True(Vector3.Dot(pellet.transform.forward, Vector3.forward) > 0.9f);
        }
    }

    [Fact]
    public void FlamethrowerBurnsOneRoundPerBurstWithItsParticles()
    {
        GameObject particles = Host.CreatePrefab("Fire");
        particles.AddComponent<ParticleSystem>();
        GameObject owner = new GameObject("Flamethrower");
        owner.SetActive(false);
        FlamethrowerFirearm thrower = MakeFirearm<FlamethrowerFirearm>(owner, FlamePrefab(), 3, 0);
        Host.SetField(thrower, "_particlePrefab", particles);
        // With a rate of emission of 10 and a 0.5 second burn, the group exists idle after one
        // frame; 0.3 seconds into a burst at least 3 flames are alive and one round has gone, 3 to
        // 2.
        Host.SetField(thrower, "_rateOfEmittion", 10f);
        thrower.burnLength = 0.5f;
        MakeGun(owner, thrower, null, false);
        Host.Step();
        ParticleGrp group = Object.FindObjectOfType<ParticleGrp>();
        ParticleSystem system = group.GetComponent<ParticleSystem>();
        Assert.False(group.isEmitting);
        Assert.False(system.enableEmission);

        Press(KeyCode.Mouse0);
        Host.Run(0.3f);
        Assert.True(thrower.isFiring);
        Assert.True(group.isEmitting && system.enableEmission);
        Assert.Equal(2, thrower.clip.ammo);
        Assert.True(Count<Flame>() >= 3);

        // By 0.7 seconds the 0.5 second burn is over: emission stops, every flame is gone and the
        // clip still holds 2, so the whole burst cost one round.
        Host.Run(0.4f);
        Assert.False(thrower.isFiring);
        Assert.False(group.isEmitting || system.enableEmission);
        Assert.Equal(0, Count<Flame>());
        Assert.Equal(2, thrower.clip.ammo);
    }

    [Fact]
    public void SecondaryFiresOnFire2AndBothOnlyWithDualFire()
    {
        GameObject owner = new GameObject("Combo");
        owner.SetActive(false);
        AutomaticFirearm rifle = MakeFirearm<AutomaticFirearm>(owner, BulletPrefab(10f), 5, 0);
        ScatterFirearm shotgun = MakeFirearm<ScatterFirearm>(owner, BulletPrefab(10f), 5, 0);
        // Rifle _rateOfFire 2 and shotgun 1. With both buttons down and dual fire off, 0.6 seconds
        // fires only the primary, 5 to 4; turning on allowDualFire lets each fire once more;
        // releasing button 0 with dual fire off again lets the secondary fire alone, 4 to 3.
        Host.SetField(rifle, "_rateOfFire", 2f);
        Host.SetField(shotgun, "_rateOfFire", 1f);
        GunController gun = MakeGun(owner, rifle, shotgun, false);

        Host.SetMouseButton(0, true);
        Host.SetMouseButton(1, true);
        Host.Run(0.6f);
        Assert.Equal(4, rifle.clip.ammo);
        Assert.Equal(5, shotgun.clip.ammo);

        gun.allowDualFire = true;
        Host.Run(0.6f);
        Assert.Equal(3, rifle.clip.ammo);
        Assert.Equal(4, shotgun.clip.ammo);

        Host.SetMouseButton(0, false);
        gun.allowDualFire = false;
        Host.Run(1f);
        Assert.Equal(3, rifle.clip.ammo);
        Assert.Equal(3, shotgun.clip.ammo);
    }

    [Fact]
    public void ReloadRefillsOnlyAnEmptyClipAndNeedsAFullSpare()
    {
        GameObject owner = new GameObject("Gun");
        owner.SetActive(false);
        AutomaticFirearm rifle = MakeFirearm<AutomaticFirearm>(owner, BulletPrefab(10f), 3, 2);
        MakeGun(owner, rifle, null, false);

        // 0.3 seconds of fire spends one round, so R finds a non-empty clip and changes nothing: 2
        // loaded, 2 spare. After the clip is emptied, the first R loads 3 from a spare and the
        // second, with the clip full, does nothing, leaving 1 spare.
        Host.SetMouseButton(0, true);
        Host.Run(0.3f);
        Host.SetMouseButton(0, false);
        Press(KeyCode.R);
        Assert.Equal(2, rifle.clip.ammo);
        Assert.Equal(2, rifle.clip.clips);

        Host.SetMouseButton(0, true);
        Host.Run(1f);
        Host.SetMouseButton(0, false);
        Press(KeyCode.R);
        Press(KeyCode.R);
        Assert.Equal(3, rifle.clip.ammo);
        Assert.Equal(1, rifle.clip.clips);

        // SetAmmo sets the total: 7 rounds with a 3-round clip leaves 1 loaded, matching 7 = 1 + 2
        // × 3.
        rifle.SetAmmo(7);
        Assert.Equal(1, rifle.clip.ammo);
        Assert.Equal(7, rifle.clip.totalAmmo);
    }

    #endregion Firearms

    #region Projectiles

    [Fact]
    public void BulletStopsAtAThinWallWithSparksAndAPushAndIsGoneAfterMaxDistance()
    {
        GameObject sparks = Host.CreatePrefab("Sparks");
        sparks.AddComponent<ParticleSystem>();
        // A solid bullet at 100 units a second with maxDistance 8 that spawns sparks on impact and
        // pushes what it hits.
        GameObject prefab = BulletPrefab(100f, true);
        Host.SetField(prefab.GetComponent<Bullet>(), "_genericParticles", sparks);
        Host.SetField(prefab.GetComponent<Bullet>(), "_impartForce", true);
        prefab.GetComponent<Bullet>().maxDistance = 8f;
        // The wall is 2 by 2 and 0.02 thick at z 5, so the shot from the origin along +z hits it
        // while the one from (0, 5, 0) flies over and is removed once it has gone 8 units, 0.08
        // seconds at 100.
        Rigidbody wall = Box("Wall", new Vector3(0, 0, 5), new Vector3(2, 2, 0.02f)).AddComponent<Rigidbody>();
        wall.useGravity = false;
        Health health = wall.gameObject.AddComponent<Health>();
        int reported = 0;
        wall.gameObject.AddComponent<WeakPoint>().OnHit += (point, damage) => reported += damage;
        prefab.GetComponent<Bullet>().dealDamage = 4;
        Object shot = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
        Object miss = Object.Instantiate(prefab, new Vector3(0, 5, 0), Quaternion.identity);

        // After 0.2 seconds both bullets are gone, the wall moves along +z, Health lost exactly
        // the 4 of dealDamage and WeakPoint.OnHit reported the same 4; the spark system emits at z
        // 5 to one decimal place.
        Host.Run(0.2f);

        Assert.False(shot);
        Assert.False(miss);
        Assert.True(wall.velocity.z > 0f);
        Assert.Equal(96f, Points(health));
        Assert.Equal(4, reported);
        ParticleSystem impact = Object.FindObjectOfType<ParticleSystem>();
        Assert.True(impact.enableEmission);
        Assert.Equal(5f, impact.transform.position.z, 1);
    }

    [Fact]
    public void BulletStopsAtAKinematicBodyAndPassesLayersOutsideItsMask()
    {
        Host.DefineLayer(8, "Glass");
        GameObject prefab = BulletPrefab(100f, true);
        Host.SetField(prefab.GetComponent<Bullet>(), "_impartForce", true);
        Host.SetField(prefab.GetComponent<Bullet>(), "_genericParticles", Host.CreatePrefab("Hole"));
        // The kinematic door still stops the bullet aimed at it. The glass on layer 8 lies in the
        // second bullet's path, but that bullet's mask clears bit 8, so after 0.1 seconds, 10
        // units of travel, it is alive and past z 5.
        Box("Door", new Vector3(0, 0, 5), new Vector3(2, 2, 0.02f)).AddComponent<Rigidbody>().isKinematic = true;
        Box("Glass", new Vector3(4, 0, 5), new Vector3(2, 2, 0.02f)).layer = 8;
        Object atDoor = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
        GameObject atGlass = (GameObject)Object.Instantiate(prefab, new Vector3(4, 0, 0), Quaternion.identity);
        Host.SetField(atGlass.GetComponent<Bullet>(), "_layerMask", (LayerMask)(Physics.DefaultRaycastLayers & ~(1 << 8)));

        Host.Run(0.1f);

        Assert.False(atDoor);
        Assert.True(atGlass && atGlass.transform.position.z > 5f);
    }

    [Fact]
    public void FlamePassesThroughDamagingHealthHittingWeakPointsAndIgniting()
    {
        GameObject barrel = Box("Barrel", new Vector3(0, 0, 2), Vector3.one);
        Health health = barrel.AddComponent<Health>();
        Flammable flammable = barrel.AddComponent<Flammable>();
        int reported = 0;
        barrel.AddComponent<WeakPoint>().OnHit += (point, damage) => reported += damage;
        Health armour = Box("Armour", new Vector3(0, 0, 4), Vector3.one).AddComponent<Health>();
        Host.SetField(armour, "_recieveProjectileDamage", false);
        GameObject prefab = FlamePrefab();
        Flame flame = prefab.GetComponent<Flame>();
        // SphereCastAll lets the flame pass through: at speed 10 it has covered 4 units by 0.4
        // seconds, reaching the barrel at z 2 and the armour at z 4, and is still alive.
        Host.SetField(flame, "_castMethod", Flame.CastMethod.SphereCastAll);
        flame.speed = 10f;
        flame.maxDistance = 6f;
        flame.dealDamage = 30;
        Object shot = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);

        Host.Run(0.4f);
        Assert.True(shot);
        // The barrel lost points, WeakPoint reported the same loss as an int, the 1e-3 keeping
        // float error from rounding it down a whole point, the Flammable is burning, and the
        // armour with _recieveProjectileDamage off keeps 100.
        Assert.True(Points(health) < 100f);
        Assert.Equal((int)(100f - Points(health) + 1e-3f), reported);
        Assert.True(flammable.IsOnFire);
        Assert.Equal(100f, Points(armour));

        // By 0.8 seconds the flame has gone 8 units, past its maxDistance of 6, and is destroyed.
        Host.Run(0.4f);
        Assert.False(shot);
    }

    [Fact]
    public void VolleyControllerLaunchesAVolleyAtATarget()
    {
        GameObject volley = Host.CreatePrefab("Volley");
        volley.AddComponent<Volley>();
        for (int i = -1; i <= 1; i++) {
            GameObject arrow = Object.Instantiate(BulletPrefab(20f), new Vector3(i, 0, 0), Quaternion.identity) as GameObject;
            arrow.transform.parent = volley.transform;
        }
        // The launcher is inactive while its private prefab is set. A second of running makes
        // canFire true and Fire clears it; 0.2 seconds later the Volley object is gone but its 3
        // arrows remain, each within 10 units of the target and pointing at it with a dot product
        // above 0.999.
        GameObject launcher = new GameObject("Launcher");
        launcher.SetActive(false);
        VolleyController controller = launcher.AddComponent<VolleyController>();
        Host.SetField(controller, "_volleyPrefab", volley);
        launcher.SetActive(true);
        Vector3 target = new Vector3(0, 5, 10);

        Host.Run(1f);
        Assert.True(controller.canFire);
        controller.Fire(target);
        Assert.False(controller.canFire);
        Host.Run(0.2f);

        Assert.Equal(0, Count<Volley>());
        Bullet[] arrows = (Bullet[])Object.FindObjectsOfType(typeof(Bullet));
        Assert.Equal(3, arrows.Length);
        foreach (Bullet arrow in arrows) {
            Vector3 toTarget = target - arrow.transform.position;
            Assert.True(toTarget.magnitude < 10f);
            Assert.True(Vector3.Dot(toTarget.normalized, arrow.transform.forward) > 0.999f);
        }
    }

    #endregion Projectiles

    #region Melee

    /// <summary>A target with Health a metre ahead of the attacker at the origin.</summary>
    private static Health Target(Vector3 at)
    {
        return Box("Target", at, Vector3.one * 0.5f).AddComponent<Health>();
    }

    /// <summary>An inactive attacker at the origin facing +z with the strike, ready for Arm.</summary>
    private static T Strike<T>(string layerMaskField = "_layerMask") where T : MeleeStrike
    {
        GameObject attacker = new GameObject("Attacker");
        attacker.SetActive(false);
        T strike = attacker.AddComponent<T>();
        // Passing null leaves the layer mask unwritten, for strike types the test sets up without
        // one.
        if (layerMaskField != null) {
            Host.SetField(strike, layerMaskField, (LayerMask)Physics.DefaultRaycastLayers);
        }
        return strike;
    }

    /// <summary>MeleeController and MeleeInput on the strike's object, which is then activated.</summary>
    private static MeleeController Arm(MeleeStrike strike)
    {
        GameObject attacker = strike.gameObject;
        MeleeController melee = attacker.AddComponent<MeleeController>();
        Host.SetField(melee, "_strike", strike);
        Host.SetField(attacker.AddComponent<MeleeInput>(), "_meleeController", melee);
        attacker.SetActive(true);
        Host.Run(0.5f);
        return melee;
    }

    /// <summary>Fire1 down for one physics step, then the strike runs.</summary>
    private static void Attack(float seconds)
    {
        Host.SetKey(KeyCode.LeftControl, true);
        Host.Step(0.02f);
        Host.SetKey(KeyCode.LeftControl, false);
        Host.Run(seconds);
    }

    [Fact]
    public void PunchStrikeHitsAlongItsRayOnFire1()
    {
        Health health = Target(new Vector3(0, 0, 1));
        PunchStrike punch = Strike<PunchStrike>();
        Host.SetField(punch, "_length", 0.2f);
        MeleeController melee = Arm(punch);

        // Each landed punch takes 10 points. 0.4 seconds after the press the controller still
        // cannot attack; by 1.1 seconds it can again.
        Attack(0.1f);
        Assert.Equal(90f, Points(health));
        Host.Run(0.3f);
        Assert.False(melee.canAttack);
        Host.Run(0.7f);
        Assert.True(melee.canAttack);

        // With _isDelayed set the damage waits: none after 0.5 seconds, applied by 1.1 seconds.
        Host.SetField(melee, "_isDelayed", true);
        Attack(0.5f);
        Assert.Equal(90f, Points(health));
        Host.Run(0.6f);
        Assert.Equal(80f, Points(health));

        // A press in a frame that runs no physics step attacks too.
        Host.SetField(melee, "_isDelayed", false);
        Host.Run(1f);
        Host.SetKey(KeyCode.LeftControl, true);
        Host.Step(0.001f);
        Host.SetKey(KeyCode.LeftControl, false);
        Host.Run(0.5f);
        Assert.Equal(70f, Points(health));
    }

    /// <summary>A strike that hits along its forward ray with twice its damage.</summary>
    private class DoubleStrike : MeleeStrike
    {
        public override bool canStrike { get { return true; } }

        public override void DoStrike()
        {
            RaycastHit hit;
            if (Physics.Raycast(transform.position, transform.forward, out hit, 2f)) {
                // The multiplier of 2 doubles the hit, so the test expects 20 points taken, 100 to
                // 80.
                DoHit(hit, 2f);
            }
        }
    }

    [Fact]
    public void StrikeDamageTakesTheHitsMultiplier()
    {
        Health health = Target(new Vector3(0, 0, 1));
        // Null skips the layer-mask field, since DoubleStrike casts with Physics.Raycast's default
        // mask.
        Arm(Strike<DoubleStrike>(null));

        Attack(0.1f);
        Assert.Equal(80f, Points(health));
    }

    [Fact]
    public void SweepStrikeHitsAcrossItsArcOnce()
    {
        // The target at (0.6, 0, 0.6) lies 45 degrees off forward and about 0.85 from the
        // attacker, within _maxDistance 2; a full second of sweep damages it once, 100 to 90.
        Health health = Target(new Vector3(0.6f, 0, 0.6f));
        SweepStrike sweep = Strike<SweepStrike>();
        Host.SetField(sweep, "_maxDistance", 2f);
        Arm(sweep);

        Attack(1f);
        Assert.Equal(90f, Points(health));
    }

    [Fact]
    public void RadialStrikeHitsWhatItsGrowingSphereReachesOnce()
    {
        // The sphere grows to _maxRadius 4, reaching the target at 2 but not the one at 8; the
        // near one is hit just once.
        Health near = Target(new Vector3(0, 0, 2));
        Health far = Target(new Vector3(0, 0, 8));
        RadialStrike radial = Strike<RadialStrike>();
        Host.SetField(radial, "_maxRadius", 4f);
        Arm(radial);

        Attack(1.5f);
        Assert.Equal(90f, Points(near));
        Assert.Equal(100f, Points(far));
    }

    [Fact]
    public void TunnelStrikeHitsWithinItsWidthOnlyWhenStruck()
    {
        // _width 1 covers the target at z 0.8, yet Arm's half second of running leaves it at 100:
        // the tunnel hits only after Attack.
        Health health = Target(new Vector3(0, 0, 0.8f));
        TunnelStrike tunnel = Strike<TunnelStrike>();
        Host.SetField(tunnel, "_width", 1f);
        Arm(tunnel);
        Assert.Equal(100f, Points(health));

        Attack(1.5f);
        Assert.Equal(90f, Points(health));
    }

    [Fact]
    public void RigidStrikeHitsWhatItsBodyRunsInto()
    {
        Health health = Target(new Vector3(0, 0, 1));
        RigidStrike rigid = Strike<RigidStrike>(null);
        rigid.gameObject.AddComponent<SphereCollider>().radius = 0.2f;
        Rigidbody body = rigid.gameObject.AddComponent<Rigidbody>();
        body.useGravity = false;
        Arm(rigid);
        // The behind target is added after Arm; running toward it at 4 units a second for 0.5
        // seconds with no attack under way leaves it at 100. Attack(0) then presses without extra
        // time, and running forward into the front target takes 10.
        Health behind = Target(new Vector3(0, 0, -1));
        body.velocity = new Vector3(0, 0, -4);
        Host.Run(0.5f);
        Assert.Equal(100f, Points(behind));

        Attack(0f);
        body.velocity = new Vector3(0, 0, 4);
        Host.Run(0.5f);
        Assert.Equal(90f, Points(health));
    }

    [Fact]
    public void ComboStrikeRunsItsStrikesInTurnAndDealsTheirDamage()
    {
        Health health = Target(new Vector3(0, 0, 1));
        ComboStrike combo = Strike<ComboStrike>(null);
        PunchStrike punch = combo.gameObject.AddComponent<PunchStrike>();
        // The punch deals 7 and the radial strike 5. The first attack runs the punch, 100 to 93;
        // the second runs the radial, to 88, and strikeIndex is then 1.
        Host.SetField(punch, "_hitMethod", PunchStrike.HitMethod.All);
        Host.SetField(punch, "_layerMask", (LayerMask)Physics.DefaultRaycastLayers);
        Host.SetField(punch, "_length", 0.2f);
        punch.damage = 7;
        RadialStrike radial = combo.gameObject.AddComponent<RadialStrike>();
        Host.SetField(radial, "_layerMask", (LayerMask)Physics.DefaultRaycastLayers);
        radial.damage = 5;
        Host.SetField(combo, "_strikes", new[] {
            new ComboStrike.Strike { meleeStrike = punch }, new ComboStrike.Strike { meleeStrike = radial } });
        Arm(combo);

        Attack(0.5f);
        Assert.Equal(93f, Points(health));
        Attack(1.5f);
        Assert.Equal(88f, Points(health));
        Assert.Equal(1, combo.strikeIndex);
    }

    [Fact]
    public void FollowingStrikeHitsWhatLiesBetweenBaseAndTipOnce()
    {
        Health health = Target(new Vector3(0, 0, 1));
        FollowingStrike following = Strike<FollowingStrike>();
        Transform tip = new GameObject("Tip").transform;
        tip.position = new Vector3(0, 0, 1.5f);
        tip.parent = following.transform;
        // The base is the attacker at the origin and the tip a child 1.5 along z, so the target at
        // z 1 lies between them.
        Host.SetField(following, "_baseTransform", following.transform);
        Host.SetField(following, "_tipTransform", tip);
        Arm(following);

        Attack(1.5f);
        Assert.Equal(90f, Points(health));
    }

    [Fact]
    public void HealthDiesOnceWhenItsPointsRunOut()
    {
        Health health = Target(new Vector3(0, 0, 1));
        int damaged = 0, died = 0;
        health.OnDamage += (h, info) => damaged++;
        health.OnDeath += (h, info) => { died++; Assert.Equal(0f, info.pointsLeft); };
        PunchStrike punch = Strike<PunchStrike>();
        Host.SetField(punch, "_hitMethod", PunchStrike.HitMethod.All);
        Host.SetField(punch, "_length", 0.2f);
        // At 60 damage the second hit would take 120 from 100: the first raises OnDamage only, the
        // second raises OnDeath rather than OnDamage with pointsLeft 0 and leaves _points at 0,
        // and the third changes nothing.
        punch.damage = 60;
        Arm(punch);

        Attack(0.5f);
        Assert.Equal(1, damaged);
        Assert.Equal(0, died);
        Attack(0.5f);
        Attack(0.5f);
        Assert.Equal(1, damaged);
        Assert.Equal(1, died);
        Assert.Equal(0f, Points(health));
    }

    #endregion Melee

    #region Hit volumes

    /// <summary>
    /// A 0.2 radius sphere moving along +z at 10 units a second with gravity off, so in 0.5 seconds
    /// it goes from z -2 to 3, through a volume at z 0.
    /// </summary>
    private static Rigidbody Mover(Vector3 from)
    {
        GameObject mover = new GameObject("Mover");
        mover.transform.position = from;
        mover.AddComponent<SphereCollider>().radius = 0.2f;
        Rigidbody body = mover.AddComponent<Rigidbody>();
        body.useGravity = false;
        body.velocity = new Vector3(0, 0, 10);
        return body;
    }

    [Fact]
    public void HitBoxAndHitSphereReportWhatPassesThroughThem()
    {
        GameObject boxObject = Box("HitBox", new Vector3(0, 0, 0), Vector3.one);
        HitBox box = boxObject.AddComponent<HitBox>();
        GameObject sphereObject = new GameObject("HitSphere");
        sphereObject.transform.position = new Vector3(5, 0, 0);
        // The hit sphere's collider is a trigger; the hit box uses the plain box collider Box
        // adds.
        sphereObject.AddComponent<SphereCollider>().isTrigger = true;
        HitSphere sphere = sphereObject.AddComponent<HitSphere>();
        string boxSeen = "", sphereSeen = "";
        box.Entered += (b, other) => boxSeen += "enter " + other.name + ";";
        box.Exited += (b, other) => boxSeen += "exit;";
        sphere.Entered += (h, other) => sphereSeen += "enter " + other.name + ";";
        sphere.Exited += (h, other) => sphereSeen += "exit;";
        Mover(new Vector3(0, 0, -2));
        Mover(new Vector3(5, 0, -2));
        Host.Run(0.5f);
        Assert.Equal("enter Mover;exit;", boxSeen);
        Assert.Equal("enter Mover;exit;", sphereSeen);

        // Disabled volumes report nothing when a second pair of movers passes through, so each log
        // keeps only the first enter and exit.
        box.enabled = false;
        sphere.enabled = false;
        Mover(new Vector3(0, 0, -2));
        Mover(new Vector3(5, 0, -2));
        Host.Run(0.5f);
        Assert.Equal("enter Mover;exit;", boxSeen);
        Assert.Equal("enter Mover;exit;", sphereSeen);
    }

    #endregion Hit volumes
}
