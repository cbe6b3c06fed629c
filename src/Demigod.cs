/*
 * Enemy subtype tagged with one of three demigod kinds, which each subclass sets in Awake and
 * Start.
 */
using System;
using UnityEngine;

public class Demigod : Enemy
{
    public enum Type : int { Kappa = 0, Komainu = 1, Namazin = 2 };
    public Type type { get; set; }
}
