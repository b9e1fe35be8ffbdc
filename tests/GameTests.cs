/*
 * Drives the game's MonoBehaviour scripts frame by frame and checks what they visibly do: turrets
 * and capital ships taking damage, guns firing, targeting and aiming, the player ship, turbo, HUD
 * and game-over screens, timed destroyers, the engine effects, the character kit and the cameras.
 * Each test builds GameObjects, fills the public fields a script reads (directly or through
 * reflection), sets axes, keys or the mouse, advances a number of frames, then asserts on
 * transforms, active flags, spawned "(Clone)" objects, static counters, PlayerPrefs, AudioListener
 * and drawn or logged text. Several assertions read static fields such as playerscript.Score or
 * aumentaturbo.turbo, so a test that needs a known starting value assigns it first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests : HostTest
{
	/// <summary>
	/// Yields the class names Sangretorreta1 through Sangretorreta37: Enumerable.Range(1, 37)
	/// counts 37 values starting at 1, so the last name ends in 37, not 36.
	/// </summary>
	public static IEnumerable<object[]> Turrets()
	{
		return Enumerable.Range(1, 37).Select(i => new object[] { "Sangretorreta" + i });
	}

	[Theory]
	[MemberData(nameof(Turrets))]
	public void TurretTakesHitsShowsDamageAndDiesOnce(string className)
	{
		// The turret class is looked up by name in the assembly that holds playerscript, so every
		// generated name must match a type there or AddComponent gets a null type.
		Type type = typeof(playerscript).Assembly.GetType(className);
		// Two turrets are built the same way; only the first is hit, and the second checks that
		// one turret's death leaves the other untouched.
		MonoBehaviour[] scripts = new MonoBehaviour[2];
		for (int i = 0; i < scripts.Length; i++)
		{
			scripts[i] = (MonoBehaviour)Make("turret", typeof(AudioSource)).AddComponent(type);
			foreach (string emitter in new[] { "chispas", "humonegro", "humonegroacompa", "humito" })
			{
				GameObject e = Make(emitter, typeof(ParticleEmitter));
				// Emission starts off so that any emitter found emitting later was switched on by
				// the turret script.
				e.particleEmitter.emit = false;
				Set(scripts[i], emitter, e);
			}
			Set(scripts[i], "Electricidad", Inactive("Electricidad"));
			Set(scripts[i], "Explosion", Inactive("Explosion"));
			Set(scripts[i], "canete", Make("canete"));
			Set(scripts[i], "Health", Make("Health"));
			Set(scripts[i], "Exploturret", Clip(0.5f));
		}
		MonoBehaviour script = scripts[0];
		GameObject turret = script.gameObject;
		// Reads a public GameObject field of a turret by reflection, since the concrete type is
		// known only at run time.
		GameObject Part(MonoBehaviour s, string name) => (GameObject)type.GetField(name).GetValue(s);
		GameObject electricity = Part(script, "Electricidad"), explosion = Part(script, "Explosion"), canete = Part(script, "canete");

		Hit(turret, "bala1");
		Hit(turret, "Misilplasma");
		Frames(1);
		// The first two hits together are expected to add 220 points and switch on the
		// electricity, but not the sparks yet.
		Assert.Equal(220, playerscript.Score);
		Assert.True(electricity.activeSelf);
		Assert.False(Part(script, "chispas").particleEmitter.emit);

		Hit(turret, "bala1");
		Frames(1);
		Assert.True(Part(script, "chispas").particleEmitter.emit);
		Assert.True(Part(script, "humito").particleEmitter.emit);
		Assert.False(explosion.activeSelf);

		// The nuclear hit is expected to raise the score from 220 to 640 (420 more) and finish the
		// turret within ten frames.
		Hit(turret, "BalaNuclear");
		Frames(10);
		Assert.Equal(640, playerscript.Score);
		Assert.True(explosion.activeSelf);
		// The turret counter and the kill flags are statics, so the value 1 here and again after
		// 96 more frames shows the death is counted once.
		Assert.Equal(1, Textobalas.Torretas);
		Assert.True(PuntajeScreen.KillOkTOR);
		Assert.True(UltimoIman.findUpdate);
		Assert.Equal(1, Count("Health(Clone)"));
		// Unity's bool conversion of a GameObject is false once it has been destroyed, so canete
		// still exists here and is gone after the next 96 frames.
		Assert.True(canete);
		Frames(96);
		Assert.False(canete);
		Assert.Equal(1, Textobalas.Torretas);
		Assert.False(Part(scripts[1], "Electricidad").activeSelf || Part(scripts[1], "Explosion").activeSelf);
		Assert.True(Part(scripts[1], "canete"));
	}

	[Theory]
	[InlineData(typeof(navegrandelive))]
	[InlineData(typeof(navegrandelive1))]
	[InlineData(typeof(navegrandelive2))]
	public void CapitalShipLosesShieldSmokesExplodesAndScores(Type type)
	{
		// After the loop, parts and ship belong to the second ship, while other keeps the first
		// ship's parts for the check at the end.
		Dictionary<string, GameObject> parts = null, other = null;
		GameObject ship = null;
		for (int i = 0; i < 2; i++)
		{
			other = parts;
			ship = Make("ship");
			Component script = ship.AddComponent(type);
			parts = new Dictionary<string, GameObject>();
			// Every public GameObject field of the ship script is filled, whichever variant is
			// under test.
			foreach (System.Reflection.FieldInfo f in type.GetFields().Where(f => f.FieldType == typeof(GameObject)))
			{
				// Only the shield and the collision object start active; smoke, debris and
				// explosion parts start inactive so the test can see the script turn them on. The
				// nave part gets a MeshRenderer so its renderer.enabled can be checked.
				GameObject part = f.Name == "escudo" || f.Name == "collision" ? Make(f.Name) : Inactive(f.Name);
				if (f.Name == "nave")
				{
					part = Make("nave", typeof(MeshRenderer));
				}
				parts[f.Name] = part;
				f.SetValue(script, part);
			}
		}

		// The first nuclear hit is expected to destroy the shield without starting any smoke.
		Hit(ship, "BalaNuclear");
		Frames(1);
		Assert.False(parts["escudo"]);
		Assert.False(parts["humo4"].activeSelf);

		// Three lighter hits then turn on smoke columns 4, 5 and 1, while column 2 stays off.
		Hit(ship, "Misilplasma");
		Hit(ship, "bala3");
		Hit(ship, "bala1");
		Frames(1);
		Assert.True(parts["humo4"].activeSelf && parts["humo5"].activeSelf && parts["humo1"].activeSelf);
		Assert.False(parts["humo2"].activeSelf);

		// The second nuclear hit blows the ship up at once, but the score stays 0 until the
		// delayed payout checked after 260 more frames.
		Hit(ship, "BalaNuclear");
		Frames(1);
		Assert.True(parts["Explosion"].activeSelf);
		Assert.True(parts["escombro1"].activeSelf && parts["escombro15"].activeSelf);
		Assert.False(parts["humo1"].activeSelf);
		Assert.False(parts["nave"].renderer.enabled);
		Assert.False(parts["collision"].activeSelf);
		Assert.Equal(0, playerscript.Score);

		Frames(260);
		Assert.Equal(10000, playerscript.Score);
		Assert.Equal(1, Textobalas.crucero);
		Assert.True(PuntajeScreen.KillOk);
		Assert.False(parts["nave"]);
		// The first ship, never hit, must still have its shield and hull.
		Assert.True(other["escudo"] && other["nave"]);
	}

	[Theory]
	[InlineData(typeof(Activabalas), "puntodisparo", false)]
	[InlineData(typeof(Activabalas2), "puntodisparo2", false)]
	[InlineData(typeof(Activabalaspeon), "puntodisparo", true)]
	public void FiresWhileEnemyInRange(Type type, string pointField, bool everyFrame)
	{
		GameObject bullet = Make("bullet");
		GameObject enemy = Make("enemy");
		// At z 150 the enemy is beyond nDistMax (100), so no bullets should appear in the first
		// five frames.
		enemy.transform.position = new Vector3(0f, 0f, 150f);
		GameObject gun = Make("gun");
		Component script = gun.AddComponent(type);
		Set(script, "bullitPrefab", bullet.transform);
		Set(script, "nave", gun.transform);
		Set(script, pointField, gun);
		Set(script, "Enemy", enemy);
		Set(script, "nDistMax", 100f);
		GameObject flash = Make("flash");
		Make("muzzle", typeof(MuzzleFlashController)).GetComponent<MuzzleFlashController>().fogonazop = flash;

		Frames(5, 0.1f);
		Assert.Equal(0, Count("bullet(Clone)"));

		// At z 50 the enemy is in range. The every-frame variant fires once per frame (4, then 7),
		// while the other two fire nothing in the first four 0.1 frames and three bullets in the
		// next three.
		enemy.transform.position = new Vector3(0f, 0f, 50f);
		Frames(4, 0.1f);
		Assert.Equal(everyFrame ? 4 : 0, Count("bullet(Clone)"));
		Frames(3, 0.1f);
		Assert.Equal(everyFrame ? 7 : 3, Count("bullet(Clone)"));
		// Only Activabalas is expected to turn on the muzzle flash object found through
		// MuzzleFlashController.
		Assert.Equal(type == typeof(Activabalas), flash.activeSelf);

		// After the enemy leaves range, one frame is allowed to settle, then ten more frames must
		// add no bullets and leave the flash off.
		enemy.transform.position = new Vector3(0f, 0f, 150f);
		Frames(1, 0.1f);
		int fired = Count("bullet(Clone)");
		Frames(10, 0.1f);
		Assert.Equal(fired, Count("bullet(Clone)"));
		Assert.False(flash.activeSelf);
	}

	[Fact]
	public void PlayerShipFollowsMouseTiltsAtEdgeAndShowsHud()
	{
		GameObject ship = Make("ship");
		PlayerShipController c = ship.AddComponent<PlayerShipController>();
		c.horizontalSpeed = 10;
		c.playerlives = 3;
		ship.transform.position = new Vector3(0.5f, 0f, 0f);
		playerscript.Score = 120;
		// With the ship at x 0.5 and Mouse X at 0.5 (horizontalSpeed 10), one frame is expected to
		// bring x to 0 and z to -0.1, and to draw the score and lives and hide the cursor.
		StandIn.SetAxis("Mouse X", 0.5f);
		Frames(1);
		Assert.Equal(0f, ship.transform.position.x, 3);
		Assert.Equal(-0.1f, ship.transform.position.z, 3);
		Assert.Contains("Score:120", StandIn.Drawn);
		Assert.Contains("Lives:3", StandIn.Drawn);
		Assert.False(Screen.showCursor);

		StandIn.SetAxis("Mouse X", 0f);
		// At x 2 with no mouse movement the ship is at the edge and tilts: 359.8 degrees about x
		// is a 0.2 degree tilt below zero.
		ship.transform.position = new Vector3(2f, 0f, 0f);
		ship.transform.rotation = Quaternion.identity;
		Frames(1);
		Assert.Equal(359.8f, ship.transform.eulerAngles.x, 2);
	}

	[Fact]
	public void GameOverStoresScoreShowsVideoPausesAudioAndContinues()
	{
		// The table holds 100, 70 and 50; the new 70 is inserted after the existing 70, so ties
		// keep the older entry ahead.
		PlayerPrefs.SetInt("0HScore", 100);
		PlayerPrefs.SetString("0HScoreName", "Ana");
		PlayerPrefs.SetInt("1HScore", 70);
		PlayerPrefs.SetString("1HScoreName", "Old");
		PlayerPrefs.SetInt("2HScore", 50);
		PlayerPrefs.SetString("2HScoreName", "Bea");
		playerscript.Score = 70;
		Enterna.stringToEdit = "Me";
		GameObject video = Inactive("video");
		Make("gameover", typeof(GameOverHandler)).GetComponent<GameOverHandler>().Video = video;

		Frames(1);
		// Slots 0 to 4 after the insert: 100 Ana, 70 Old, 70 Me, 50 Bea, then an empty slot. The
		// key 9HScore existing shows the whole ten-slot table was written.
		Assert.Equal(new[] { 100, 70, 70, 50, 0 }, Enumerable.Range(0, 5).Select(i => PlayerPrefs.GetInt(i + "HScore")));
		Assert.Equal(new[] { "Ana", "Old", "Me", "Bea", "" }, Enumerable.Range(0, 5).Select(i => PlayerPrefs.GetString(i + "HScoreName")));
		Assert.True(PlayerPrefs.HasKey("9HScore"));
		Assert.True(video.activeSelf);
		Assert.Contains("Continue", StandIn.Drawn);
		// Audio is still running after 191 frames and paused at volume 0 by 206.
		Frames(190);
		Assert.False(AudioListener.pause);
		Frames(15);
		Assert.True(AudioListener.pause);
		Assert.Equal(0f, AudioListener.volume);

		// Clicking Continue logs a load of level 5 and hides the video; the button is gone one
		// frame later.
		StandIn.Click("Continue");
		Frames(1);
		Assert.Contains("LoadLevel 5", StandIn.Log);
		Assert.False(video.activeSelf);
		Frames(1);
		Assert.DoesNotContain("Continue", StandIn.Drawn);
	}

	[Fact]
	public void TargetLockAimsAtNearestEnemyAndUnderMouse()
	{
		GameObject player = Make("player"), aim = Make("aim"), selection = Make("selection");
		GameObject particles = Make("particles", typeof(ParticleEmitter));
		Iman iman = Make("iman", typeof(Iman)).GetComponent<Iman>();
		iman.miPersonaje = player;
		iman.objet = aim;
		iman.seleccion = selection;
		iman.par = particles.particleEmitter;
		// The aim and selection start with different rotations so that holding c can be seen
		// copying the aim's rotation onto the selection.
		aim.transform.rotation = Quaternion.Euler(20f, 30f, 0f);
		selection.transform.rotation = Quaternion.Euler(0f, 0f, 50f);
		StandIn.HoldKey("c", true);
		Frames(1);
		Assert.True(Quaternion.Angle(aim.transform.rotation, selection.transform.rotation) < 0.1f);
		StandIn.HoldKey("c", false);

		// Near is at distance about 14.1 from the origin and far at 30, so near is the one picked.
		GameObject near = Make("near"), far = Make("far");
		near.tag = far.tag = "Enemy";
		near.transform.position = new Vector3(10f, 0f, 10f);
		far.transform.position = new Vector3(0f, 0f, 30f);
		Frames(1);
		// Aiming at (10, 0, 10) from the origin gives a yaw of atan2(10, 10) = 45 degrees, and the
		// particle clone is placed on the chosen enemy.
		Assert.Equal(45f, aim.transform.eulerAngles.y, 1);
		Assert.Equal(near.transform.position, UnityEngine.Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>().First(t => t.name == "particles(Clone)").position);
		// Without c the selection keeps the 30-degree yaw copied earlier; holding c again copies
		// the new 45.
		Assert.Equal(30f, selection.transform.eulerAngles.y, 1);
		StandIn.HoldKey("c", true);
		Frames(1);
		Assert.Equal(45f, selection.transform.eulerAngles.y, 1);

		GameObject cam = Make("camera", typeof(Camera));
		cam.tag = "MainCamera";
		GameObject target = Make("target", typeof(BoxCollider));
		target.tag = "Enemy";
		// A ray through the screen centre hits the unit BoxCollider centred at z 20 on its near
		// face, which is where the 19.5 clone position comes from.
		target.transform.position = new Vector3(0f, 0f, 20f);
		StandIn.MousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
		Iman2 iman2 = Make("iman2", typeof(Iman2)).GetComponent<Iman2>();
		iman2.objet = Make("aim2");
		iman2.objet.transform.position = new Vector3(10f, 5f, 0f);
		iman2.seleccion = Make("selection2");
		iman2.seleccion.transform.rotation = Quaternion.Euler(0f, 0f, 50f);
		iman2.par = particles.particleEmitter;
		StandIn.HoldKey("mouse 2", true);
		Frames(1);
		Assert.Same(target, iman2.objecto);
		Assert.Contains("Hit something", StandIn.Log);
		// Iman2 is expected to log a hit, store the hit object in objecto and place a particle
		// clone at the hit point.
		Assert.Contains(UnityEngine.Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>(), t => t.name == "particles(Clone)" && t.position == new Vector3(0f, 0f, 19.5f));
		Assert.True(Quaternion.Angle(iman2.objet.transform.rotation, iman2.seleccion.transform.rotation) < 0.1f);
	}

	[Fact]
	public void TurretsAndFollowersAimAtTheirTargets()
	{
		// The target lies on the +x axis, so anything at the origin that faces it has a yaw of 90
		// degrees.
		GameObject target = Make("target");
		target.transform.position = new Vector3(10f, 0f, 0f);
		newtorreta turret = Make("turret", typeof(newtorreta)).GetComponent<newtorreta>();
		turret.target = target.transform;
		Seguidor2 s2 = Make("s2", typeof(Seguidor2)).GetComponent<Seguidor2>();
		s2.target = target.transform;
		controljira cj = Make("cj", typeof(controljira)).GetComponent<controljira>();
		cj.LookAtTarget = target.transform;
		LookAt look = Make("look", typeof(LookAt)).GetComponent<LookAt>();
		look.target = target.transform;
		Seguidor seg = Make("seg", typeof(Seguidor)).GetComponent<Seguidor>();
		seg.target = target.transform;
		seg.nave = Make("nave");
		// The follower sits 3 units above the target's height, yet its ship is expected to end
		// with pitch 0, so only yaw follows the target.
		seg.transform.position = new Vector3(0f, 3f, 0f);
		GameObject tower = Make("tower"), cannon = Make("cannon"), xs = Make("xs"), ys = Make("ys");
		ultimotorreta ut = Make("ut", typeof(ultimotorreta)).GetComponent<ultimotorreta>();
		ut.miTorreta = tower;
		ut.miCanion = cannon;
		// A rotation close to unit length; the tower takes its yaw and roll and the cannon its
		// pitch.
		ut.transform.rotation = new Quaternion(0.1f, 0.2f, 0.3f, 0.927f);
		CopyXRotation cx = Make("cx", typeof(CopyXRotation)).GetComponent<CopyXRotation>();
		cx.movimientoX = xs;
		cx.transform.rotation = Quaternion.Euler(30f, 0f, 0f);
		CopyYRotation cy = Make("cy", typeof(CopyYRotation)).GetComponent<CopyYRotation>();
		cy.nave = ys;
		cy.transform.rotation = Quaternion.Euler(0f, 30f, 0f);

		Frames(1);
		foreach (Component c in new Component[] { turret, s2, cj })
		{
			Assert.Equal(90f, c.transform.eulerAngles.y, 2);
		}
		// LookAt turns gradually: after one frame the yaw is only between 10 and 20 degrees, and
		// it reaches 90 within 100 more frames.
		Assert.InRange(look.transform.eulerAngles.y, 10f, 20f);
		Frames(100);
		Assert.Equal(90f, look.transform.eulerAngles.y, 1);
		Assert.Equal(seg.transform.position, seg.nave.transform.position);
		Assert.Equal(90f, seg.nave.transform.eulerAngles.y, 1);
		Assert.Equal(0f, seg.nave.transform.eulerAngles.x, 1);
		Assert.Equal(ut.transform.eulerAngles.y, tower.transform.eulerAngles.y, 1);
		Assert.Equal(ut.transform.eulerAngles.z, tower.transform.eulerAngles.z, 1);
		Assert.Equal(ut.transform.eulerAngles.x, cannon.transform.eulerAngles.x, 1);
		Assert.Equal(30f, xs.transform.eulerAngles.x, 1);
		Assert.Equal(30f, ys.transform.eulerAngles.y, 1);
	}

	[Fact]
	public void TimedDestructorsDestroyAfterTheirTimeOut()
	{
		GameObject plain = Make("plain", typeof(TimedObjectDestructor));
		// Created inactive so detachChildren, timeOut and the child are in place before the script
		// first runs on SetActive(true).
		GameObject delayed = Inactive("delayed", typeof(DelayedDestroyer));
		delayed.GetComponent<DelayedDestroyer>().detachChildren = true;
		delayed.GetComponent<DelayedDestroyer>().timeOut = 2f;
		GameObject child = Make("child");
		child.transform.parent = delayed.transform;
		// AudioPauser is expected to pause audio as soon as it becomes active.
		delayed.SetActive(true);
		GameObject peon = Make("peon");
		GameObject holder = Inactive("holder", typeof(TimedObjectDestructorPEon));
		holder.GetComponent<TimedObjectDestructorPEon>().Peon = peon;
		holder.SetActive(true);
		GameObject video = Inactive("video");
		GameObject pauser = Inactive("pauser", typeof(AudioPauser));
		pauser.GetComponent<AudioPauser>().video = video;
		pauser.SetActive(true);
		Assert.True(AudioListener.pause);

		// Nothing is destroyed after 45 frames; by 55 the plain destructor and the peon are gone
		// while the holder survives, the video is active and audio resumes at volume 0.5.
		Frames(45);
		Assert.True(plain && delayed && peon);
		Frames(10);
		Assert.False(plain);
		Assert.False(peon);
		Assert.True(holder);
		Assert.True(video.activeSelf);
		Assert.False(AudioListener.pause);
		Assert.Equal(0.5f, AudioListener.volume);
		// The 2-unit delayed destroyer is gone by frame 105, and its child survives unparented
		// because detachChildren was set.
		Frames(50);
		Assert.False(delayed);
		Assert.True(child);
		Assert.Null(child.transform.parent);
	}

	[Theory]
	[InlineData(typeof(JetFlame), 8f)]
	[InlineData(typeof(emitpropulsor), 0.696f)]
	public void EngineFlameFollowsThrottle(Type type, float peak)
	{
		GameObject engine = Make("engine", typeof(ParticleEmitter), typeof(Light), typeof(AudioSource));
		// Reuses the flame component when the engine already has one, otherwise adds it, then
		// gives it a 1-unit clip.
		Set(engine.GetComponent(type) ?? engine.AddComponent(type), "jetsound", Clip(1f));
		StandIn.SetAxis("adelante", 1f);
		Frames(50);
		Assert.True(engine.particleEmitter.emit);
		// Full throttle for 50 frames is expected to reach a light intensity of 8 for JetFlame and
		// 0.696 for emitpropulsor; one frame at zero throttle stops emission and drops the light
		// to 0.
		Assert.Equal(peak, engine.light.intensity, 2);
		Assert.True(engine.audio.isPlaying);
		StandIn.SetAxis("adelante", 0f);
		Frames(1);
		Assert.False(engine.particleEmitter.emit);
		Assert.Equal(0f, engine.light.intensity);
	}

	[Fact]
	public void ThrusterPushesAndRolls()
	{
		GameObject ship = Make("ship", typeof(Rigidbody), typeof(ConstantForce), typeof(ShipThruster));
		StandIn.SetAxis("Vertical", 1f);
		StandIn.SetAxis("Horizontal", 1f);
		Frames(1);
		Assert.True(ship.rigidbody.freezeRotation);
		Assert.Equal(15f, ship.constantForce.relativeForce.y);
		// Vertical 1 gives an upward relative force of 15, and Horizontal 1 rolls the ship to
		// 359.1, a 0.9 degree roll below zero in one frame.
		Assert.Equal(360f - 0.9f, ship.transform.eulerAngles.z, 2);
		StandIn.SetAxis("Vertical", 0f);
		Frames(1);
		Assert.Equal(0f, ship.constantForce.relativeForce.y);
	}

	[Fact]
	public void TurboBoostsDrainsRechargesAndRearms()
	{
		// These are static, so they are reset first to give the turbo run a known starting point.
		aumentaturbo.turbo = 100;
		aumentaturbo.acturbo = 4;
		aumentaturbo.turbiando = false;
		playerbaja.acelera = 1f;
		GameObject effect = Make("effect");
		aumentaturbo turbo = Make("ship", typeof(aumentaturbo)).GetComponent<aumentaturbo>();
		turbo.TurboEffect = effect;
		turbo.sonidoturbo = Clip(5f);
		StandIn.HoldKey("left shift", true);
		// One frame with shift held starts the turbo: the effect on, speedanda 4, maxaceleracion
		// 12 and the turbo sound playing.
		Frames(1);
		Assert.True(aumentaturbo.turbiando);
		Assert.True(effect.activeSelf);
		Assert.Equal(4f, playerbaja.speedanda);
		Assert.Equal(12f, playerbaja.maxaceleracion);
		Assert.True(turbo.audio.isPlaying);
		StandIn.HoldKey("left shift", false);

		// By frame 100 the turbo has ended, one charge has been used (4 to 3) and maxaceleracion
		// is back to 2; the sound stops one frame later.
		Frames(99);
		Assert.False(aumentaturbo.turbiando);
		Assert.Equal(3, aumentaturbo.acturbo);
		Assert.False(effect.activeSelf);
		Assert.Equal(2f, playerbaja.maxaceleracion);
		Frames(1);
		Assert.False(turbo.audio.isPlaying);

		// After another 99 frames the turbo has refilled to 100 and the charge is restored to 4,
		// so shift starts it again.
		Frames(99);
		Assert.Equal(100, aumentaturbo.turbo);
		Assert.Equal(4, aumentaturbo.acturbo);
		StandIn.HoldKey("left shift", true);
		Frames(1);
		Assert.True(aumentaturbo.turbiando);
	}

	[Fact]
	public void TitleTextBlinksJumpStartsEscapeQuits()
	{
		GameObject title = Make("title", typeof(GUITexture));
		GUIText text = Make("text", typeof(GUIText)).GetComponent<GUIText>();
		text.text = "Press Start Button";
		title.AddComponent<FullScreenFadeText>().texto = text;
		// A time scale of 0 is set so that the reset to 1 can be seen.
		Time.timeScale = 0f;
		Frames(1);
		Assert.Equal(1f, Time.timeScale);
		// The inset is centred on the texture's position and 1024 by 768 wide.
		Assert.Equal(new Rect(-512f, -384f, 1024f, 768f), title.guiTexture.pixelInset);
		// The prompt text blinks: it is empty by frame 56 and restored by frame 106.
		Frames(55);
		Assert.Equal("", text.text);
		Frames(50);
		Assert.Equal("Press Start Button", text.text);
		StandIn.HoldKey("Jump", true);
		StandIn.HoldKey("escape", true);
		// Both keys are held for two frames, yet each action must be logged exactly once.
		Frames(2);
		Assert.Single(StandIn.Log, "LoadLevel 1");
		Assert.Single(StandIn.Log, "Quit");
	}

	[Fact]
	public void CrosshairBallFollowsMouseAndSightFollowsBall()
	{
		movimientobola ball = Make("ball", typeof(movimientobola)).GetComponent<movimientobola>();
		ball.horizontalSpeed = 10;
		ball.verticalSpeed = 5f;
		Mirilla sight = Make("sight", typeof(GUITexture), typeof(Mirilla)).GetComponent<Mirilla>();
		sight.bolita = ball.gameObject;
		StandIn.SetAxis("Mouse X", 1f);
		StandIn.SetAxis("Mouse Y", -1f);
		Frames(10);
		// Ten frames with Mouse X 1 and Mouse Y -1 at speeds 10 and 5 are expected to move the
		// ball to (2, -1, 0), and the sight's inset follows it with a 160 by 120 size.
		Assert.Equal(new Vector3(2f, -1f, 0f), ball.transform.position);
		Assert.Equal(new Rect(ball.transform.position.x, ball.transform.position.y, 160f, 120f), sight.guiTexture.pixelInset);
	}

	[Fact]
	public void SparksSpawnersAndRotators()
	{
		CollisionSparks sparks = Make("hull", typeof(CollisionSparks)).GetComponent<CollisionSparks>();
		sparks.Sparks = Make("spark");
		Collision scrape = new Collision
		{
			gameObject = Make("rock"),
			relativeVelocity = new Vector3(0f, 0f, 2f),
			contacts = new[] { new ContactPoint { point = new Vector3(1f, 2f, 3f), normal = Vector3.right } }
		};
		Frames(1);
		// Seven scrapes at relative speed 2 are expected to leave exactly two sparks, placed at
		// the contact point with up along the contact normal.
		for (int i = 0; i < 7; i++)
		{
			sparks.SendMessage("OnCollisionStay", scrape);
			Frames(1);
		}
		Transform[] made = UnityEngine.Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>().Where(t => t.name == "spark(Clone)").ToArray();
		Assert.Equal(2, made.Length);
		Assert.Equal(new Vector3(1f, 2f, 3f), made[0].position);
		Assert.Equal(Vector3.right, made[0].up);
		// At relative speed 0.05 no new spark appears, even after ten frames.
		scrape.relativeVelocity = new Vector3(0f, 0.05f, 0f);
		Frames(10);
		sparks.SendMessage("OnCollisionStay", scrape);
		Assert.Equal(2, Count("spark(Clone)"));

		Intancia spawner = Make("spawner", typeof(Intancia)).GetComponent<Intancia>();
		spawner.Par = Make("puff");
		spawner.transform.position = new Vector3(0f, 5f, 0f);
		Rotate rotor = Make("rotor", typeof(Rotate)).GetComponent<Rotate>();
		// The spawner is expected to make one puff per frame at its own position, and the rotor to
		// have turned by speed times 0.06 in Euler degrees, within 0.05 degrees.
		Frames(3);
		Assert.Equal(3, Count("puff(Clone)"));
		Assert.Equal(new Vector3(0f, 5f, 0f), GameObject.Find("puff(Clone)").transform.position);
		Assert.InRange(Quaternion.Angle(rotor.transform.rotation, Quaternion.Euler(rotor.speed * 0.06f)), 0f, 0.05f);
	}

	[Fact]
	public void DepthOfFieldKeysClampAndShow()
	{
		GameObject cam = Make("camera", typeof(DepthOfFieldEffect), typeof(DOFGui));
		DepthOfFieldEffect dof = cam.GetComponent<DepthOfFieldEffect>();
		dof.focalDistance = 5f;
		dof.focalRange = 10f;
		// Key 2 raises the focal distance and key 3 lowers the range, each by 1 over ten frames (5
		// to 6, 10 to 9); the GUI shows both values with one decimal.
		StandIn.HoldKey("2", true);
		StandIn.HoldKey("3", true);
		Frames(10);
		Assert.Equal(6f, dof.focalDistance, 3);
		Assert.Equal(9f, dof.focalRange, 3);
		Assert.Contains("Focal distance (1/2 to change): 6.0", StandIn.Drawn);
		Assert.Contains("Focal range (3/4 to change): 9.0", StandIn.Drawn);
		// After 200 more frames both values are clamped, distance at 15 and range at 1.
		Frames(200);
		Assert.Equal(15f, dof.focalDistance);
		Assert.Equal(1f, dof.focalRange);
	}

	/// <summary>
	/// Stands for the player: it adds up every amount passed to ApplyDamage so the chasing enemy's
	/// hits can be counted.
	/// </summary>
	public class Victim : MonoBehaviour
	{
		public int damage;

		public void ApplyDamage(int amount)
		{
			damage += amount;
		}
	}

	[Fact]
	public void CharacterKitWalksJumpsClicksChasesAndTurns()
	{
		GameObject hero = Make("hero", typeof(BidimensionalControlin3D));
		// The hero is expected to face yaw 90 after two frames, reach x 1.2 after ten frames of
		// Horizontal 1, rise above 0.5 while Jump is held, and face 270 after moving left.
		Frames(2);
		Assert.Equal(90f, hero.transform.eulerAngles.y, 2);
		StandIn.SetAxis("Horizontal", 1f);
		Frames(10);
		Assert.Equal(1.2f, hero.transform.position.x, 2);
		Assert.Equal(0f, hero.transform.position.y);
		StandIn.HoldKey("Jump", true);
		Frames(5);
		Assert.True(hero.transform.position.y > 0.5f);
		StandIn.HoldKey("Jump", false);
		StandIn.SetAxis("Horizontal", -1f);
		Frames(120);
		Assert.Equal(270f, hero.transform.eulerAngles.y, 1);
		Assert.True(hero.transform.position.x < 1f);
		StandIn.SetAxis("Horizontal", 0f);

		// The camera sits at (10, 10, -10) pitched 45 degrees down, so the screen-centre ray meets
		// the ground top (y 0) at (10, 0, 0).
		GameObject cam = Make("camera", typeof(Camera));
		cam.transform.position = new Vector3(10f, 10f, -10f);
		cam.transform.rotation = Quaternion.Euler(45f, 0f, 0f);
		GameObject ground = Make("ground", typeof(BoxCollider));
		ground.GetComponent<BoxCollider>().size = new Vector3(30f, 1f, 30f);
		ground.transform.position = new Vector3(0f, -0.5f, 0f);
		GameObject walker = Make("walker", typeof(CharacterController), typeof(ClickandGo2));
		walker.GetComponent<ClickandGo2>().cam = cam.GetComponent<Camera>();
		walker.transform.position = new Vector3(-50f, 0f, -50f);
		StandIn.MousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
		StandIn.HoldKey("Fire1", true);
		Frames(1);
		walker.transform.position = new Vector3(10f, 0f, -5f);
		StandIn.HoldKey("Fire1", false);
		Frames(2);
		// The top-edge ray is 15 degrees below horizontal with the default 60-degree field of view
		// and would reach y 0 near z 27, outside the 30-unit ground, so the walker is still
		// expected to end within 1.1 of (10, 0, 0).
		StandIn.MousePosition = new Vector3(Screen.width / 2f, Screen.height, 0f);
		StandIn.HoldKey("Fire1", true);
		Frames(1);
		StandIn.HoldKey("Fire1", false);
		Frames(100);
		Assert.True(Vector3.Distance(walker.transform.position, new Vector3(10f, 0f, 0f)) < 1.1f);
		// A controller hit with zero move direction is expected to stop the walker where it
		// stands.
		walker.SendMessage("OnControllerColliderHit", new ControllerColliderHit { moveDirection = Vector3.zero });
		Vector3 stopped = walker.transform.position;
		Frames(5);
		Assert.Equal(stopped, walker.transform.position);

		GameObject player = Make("player", typeof(Victim));
		player.tag = "Player";
		player.transform.position = new Vector3(0f, 0f, 20f);
		GameObject enemy = Make("enemy", typeof(CharacterController), typeof(FollowPlayer));
		enemy.transform.position = new Vector3(0f, 0f, 10f);
		// Over 150 frames the enemy is expected to close the 10-unit gap to within 1.6 and deal at
		// least 5 damage through ApplyDamage.
		Frames(150);
		Assert.True(player.GetComponent<Victim>().damage >= 5);
		Assert.True(Vector3.Distance(enemy.transform.position, player.transform.position) < 1.6f);

		GameObject runner = Make("runner", typeof(TridimensionalCharacterRotation));
		// Moving the runner along +x each frame should turn it to face yaw 90, within one degree.
		for (int i = 0; i < 30; i++)
		{
			runner.transform.position += new Vector3(0.1f, 0f, 0f);
			Frames(1);
		}
		Assert.InRange(runner.transform.eulerAngles.y, 89f, 91f);
	}

	[Fact]
	public void CameraMovesZoomsWithinLimitsAndTurns()
	{
		// The camera is expected to start pitched at 20 degrees and move 0.6 along x in five
		// frames of Horizontal 1.
		GameObject cam = Make("camera", typeof(Camera), typeof(CameraMovement));
		Frames(1);
		Assert.Equal(20f, cam.transform.eulerAngles.x, 2);
		StandIn.SetAxis("Horizontal", 1f);
		Frames(5);
		Assert.Equal(0.6f, cam.transform.position.x, 3);
		StandIn.SetAxis("Horizontal", 0f);
		// Scrolling in brings ScrollCount to 10 and y to 3; scrolling out for 20 frames brings
		// them to 0 and -3.
		StandIn.SetAxis("Mouse ScrollWheel", 0.1f);
		Frames(8);
		Assert.Equal(10, cam.GetComponent<CameraMovement>().ScrollCount);
		Assert.Equal(3f, cam.transform.position.y, 3);
		StandIn.SetAxis("Mouse ScrollWheel", -0.1f);
		Frames(20);
		Assert.Equal(0, cam.GetComponent<CameraMovement>().ScrollCount);
		Assert.Equal(-3f, cam.transform.position.y, 3);
		StandIn.SetAxis("Mouse ScrollWheel", 0f);
		// Holding q for five frames turns the yaw to 350, 10 degrees below zero.
		StandIn.HoldKey("q", true);
		Frames(5);
		Assert.Equal(350f, cam.transform.eulerAngles.y, 1);
	}

	[Fact]
	public void ShootSkipsTheSavedSecondByBooEquality()
	{
		GameObject bullet = Make("bullet");
		Activabalas gun = Make("gun", typeof(Activabalas)).GetComponent<Activabalas>();
		gun.bullitPrefab = bullet.transform;
		gun.nave = gun.transform;
		// With savedTime 3, Shoot(3) and Shoot(3L) both count as the saved second and fire
		// nothing, while Shoot(5) and the string "3" each fire, making two bullets.
		gun.savedTime = 3;
		gun.Shoot(3);
		Assert.Equal(0, Count("bullet(Clone)"));
		gun.Shoot(3L);
		Assert.Equal(0, Count("bullet(Clone)"));
		gun.Shoot(5);
		gun.Shoot("3");
		Assert.Equal(2, Count("bullet(Clone)"));
	}
}
