/*
 * Health that raises OnDestroyed when Unity destroys the component.
 */
using System;
using UnityEngine;

public class PetHealth : Health {
	public event Action OnDestroyed;
	
    void OnDestroy() {
		if ( OnDestroyed != null ) OnDestroyed();
    }
}
