/*
 * Handler signature taking a PlayerStart and a player GameObject.
 */
using UnityEngine;

public delegate void PlayerStartHandler(PlayerStart start, GameObject playerObj);
