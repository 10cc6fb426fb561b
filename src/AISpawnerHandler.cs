/*
 * Handler signature taking one AISpawner argument and returning nothing.
 */
using UnityEngine;

public delegate void AISpawnerHandler(AISpawner spawner);
