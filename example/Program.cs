// The host's part: Unity is not here, so this builds in code the objects a scene of the game holds,
// sets some input, delivers a few bullet hits, runs frames and prints what the game shows.
using System;
using System.Linq;
using UnityEngine;

static class Program
{
	static GameObject Make(string name, params Type[] components)
	{
		return new GameObject(name, components);
	}

	/// <summary>
	/// Each hit is a new GameObject whose tag names the bullet kind. The Collision is given only
	/// that object, so the tag is the one thing that tells the bullets apart.
	/// </summary>
	static void Hit(GameObject target, string tag)
	{
		GameObject bullet = Make("bullet");
		bullet.tag = tag;
		target.SendMessage("OnCollisionEnter", new Collision { gameObject = bullet });
	}

	static void Main()
	{
		StandIn.Reset();
		StandIn.Playing = true;

		GameObject ship = Make("Player", typeof(PlayerShipController));
		ship.tag = "Player";
		ship.GetComponent<PlayerShipController>().horizontalSpeed = 10;
		ship.GetComponent<PlayerShipController>().playerlives = 3;

		GameObject turret = Make("Turret", typeof(AudioSource), typeof(Sangretorreta1), typeof(newtorreta));
		turret.transform.position = new Vector3(0f, 0f, 40f);
		// Every reference Sangretorreta1 holds is assigned here by hand. The four particle objects
		// get a ParticleEmitter, and Electricidad and Explosion start inactive.
		Sangretorreta1 health = turret.GetComponent<Sangretorreta1>();
		health.chispas = Make("chispas", typeof(ParticleEmitter));
		health.humonegro = Make("humonegro", typeof(ParticleEmitter));
		health.humonegroacompa = Make("humonegroacompa", typeof(ParticleEmitter));
		health.humito = Make("humito", typeof(ParticleEmitter));
		health.Electricidad = Make("Electricidad");
		health.Explosion = Make("Explosion");
		health.Electricidad.SetActive(false);
		health.Explosion.SetActive(false);
		health.canete = turret;
		health.Health = Make("Health");
		// 3 * 44100 samples on one channel at 44100 Hz make a clip three seconds long.
		health.Exploturret = AudioClip.Create("explosion", 3 * 44100, 1, 44100, false);
		// The ship stays at the origin and the turret sits 40 units along z; the yaw printed after
		// the first frame reads the turret's rotation at that point.
		turret.GetComponent<newtorreta>().target = ship.transform;

		// The gun is its own object, wired to the turret as nave and puntodisparo and to the ship
		// as Enemy. Its prefab is a bare GameObject named TurretBullet, the name counted later.
		Activabalas gun = Make("Gun", typeof(Activabalas)).GetComponent<Activabalas>();
		gun.bullitPrefab = Make("TurretBullet").transform;
		gun.nave = turret.transform;
		gun.puntodisparo = turret;
		gun.Enemy = ship;

		GameObject cruiser = Make("Cruiser", typeof(navegrandelive));
		navegrandelive stages = cruiser.GetComponent<navegrandelive>();
		// Every public GameObject field of navegrandelive gets a new object with a MeshRenderer,
		// named after the field. Only escudo, nave and collision start active. A GameObject field
		// added to that class is filled here with no change to this loop.
		foreach (System.Reflection.FieldInfo f in typeof(navegrandelive).GetFields().Where(f => f.FieldType == typeof(GameObject)))
		{
			GameObject part = Make(f.Name, typeof(MeshRenderer));
			part.SetActive(f.Name == "escudo" || f.Name == "nave" || f.Name == "collision");
			f.SetValue(stages, part);
		}

		StandIn.SetAxis("Mouse X", 0.5f);
		// One frame runs before any hit, and its drawn HUD text and the turret's rotation are
		// printed.
		StandIn.Frame();
		Console.WriteLine("HUD: " + string.Join(" ", StandIn.Drawn));
		Console.WriteLine("Turret faces the ship: yaw " + turret.transform.eulerAngles.y.ToString("F0"));

		// All five hits land before the 300 frames run, so the counts printed after those frames
		// include their effects.
		Hit(turret, "bala1");
		Hit(turret, "Misilplasma");
		Hit(turret, "BalaNuclear");
		Hit(cruiser, "BalaNuclear");
		Hit(cruiser, "BalaNuclear");
		for (int i = 0; i < 300; i++)
		{
			StandIn.Frame();
		}
		// Instantiate names each copy after its source with (Clone) added, so this counts the
		// copies of gun.bullitPrefab that still exist.
		Console.WriteLine("Turret bullets fired: " + GameObject.FindObjectsOfType(typeof(Transform)).Count(t => t.name == "TurretBullet(Clone)"));
		Console.WriteLine("Score: " + playerscript.Score + "  turrets killed: " + Textobalas.Torretas + "  cruisers killed: " + Textobalas.crucero);

		Enterna.stringToEdit = "Player one";
		// The object stays inactive while the handler is added and Video is assigned. Unity calls
		// Awake and OnEnable only once the object is active, so those calls already see Video set.
		GameObject gameOver = Make("GameOver");
		gameOver.SetActive(false);
		gameOver.AddComponent<GameOverHandler>().Video = Make("Video");
		gameOver.SetActive(true);
		StandIn.Frame();
		Console.WriteLine("Game over screen: " + string.Join(" ", StandIn.Drawn));
		Console.WriteLine("High scores:");
		for (int i = 0; i < 3; i++)
		{
			// Keys are the index followed by the field; for the top entry, i = 0 gives 0HScoreName
			// and 0HScore. PlayerPrefs gives its default ("" or 0) for a key that was never
			// stored.
			Console.WriteLine("  " + (i + 1) + ". " + PlayerPrefs.GetString(i + "HScoreName") + " " + PlayerPrefs.GetInt(i + "HScore"));
		}
		StandIn.Click("Continue");
		StandIn.Frame();
		// Of the whole log, only lines beginning with LoadLevel are printed.
		Console.WriteLine("Log: " + string.Join(" | ", StandIn.Log.Where(l => l.StartsWith("LoadLevel"))));

		// The editor side: a fresh project folder, each UniLOD window opened from its menu item.
		string project = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unilod-example");
		// Assets.FullPath resolves project paths against the current directory, so after this
		// every Assets/... path the editor code uses lands under this temporary folder.
		System.IO.Directory.CreateDirectory(System.IO.Path.Combine(project, "Assets"));
		System.IO.Directory.SetCurrentDirectory(project);
		foreach (string window in new[] { "Editor", "Creator", "Simplify", "Options", "About" })
		{
			// The reset also clears the editor's windows, prefs, selection, queued dialog answers
			// and currentScene, so each window starts alone. This is why currentScene is set after
			// the reset, not before it.
			StandIn.Reset();
			UnityEditor.EditorApplication.currentScene = "Assets/Demo.unity";
			// ExecuteMenuItem calls the [MenuItem] method with this path found among assemblies
			// that reference UnityEditor, so the window comes from UniLODMenu. The editor frame
			// then gives it OnEnable, OnGUI and Update.
			UnityEditor.EditorApplication.ExecuteMenuItem("UniLOD/" + window);
			UnityEditor.EditorStandIn.Frame();
			// Empty drawn strings are dropped, and any dialog or progress lines the window logged
			// follow what it drew.
			Console.WriteLine("UniLOD/" + window + ": " + string.Join(" | ", StandIn.Drawn.Where(d => d != "").Concat(StandIn.Log)));
		}
	}
}
