/*
 * Handler signature taking one ThiefController argument and returning nothing.
 */
using UnityEngine;

public delegate void ThiefHandler(ThiefController thief);
