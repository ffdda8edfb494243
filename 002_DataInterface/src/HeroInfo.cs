/*
 * Plain holder pairing a HeroModel with two GameObject references.
 */
using UnityEngine;

public class HeroInfo {
	public HeroModel model;
	public GameObject name;
	public GameObject order;
}
