/*
 * Handler signature taking one AISpawnPoint argument and returning nothing.
 */
using UnityEngine;

public delegate void AISpawnPointHandler(AISpawnPoint spawnPoint);
