/*
 * Handler signature taking a PlayerCollector and an Item, returning nothing.
 */
using UnityEngine;

public delegate void PlayerCollectorHandler(PlayerCollector collector, Item item);
