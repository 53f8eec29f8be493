/*
 * Polls a particle system every half second, counting child systems too, and once none is alive it
 * either deactivates or destroys its GameObject.
 */
using System.Collections;
 using UnityEngine;
 
 [RequireComponent(typeof(ParticleSystem))]
 public class CFX_AutoDestructShuriken : MonoBehaviour
 {
 	public bool OnlyDeactivate;
  
     void OnEnable()
     {  	
  		StartCoroutine("CheckIfAlive");
  	}
 	
     IEnumerator  CheckIfAlive ()
     {
     	while(true) {
   			yield return new WaitForSeconds(0.5f);
  			if(!particleSystem.IsAlive(true))
  			{
  				// Deactivating keeps the object reusable, because OnEnable restarts the polling
  				// when it is enabled again.
  				if(OnlyDeactivate)
  				{
  					gameObject.SetActive(false);
  				}
  				else	
  				{
  					GameObject.Destroy(gameObject);
  				}
  				break;
  			}
  		}
     }       
 }
