/*
 * Switches weather and firework particle effects on by id and runs a timed fireworks show.
 * Fireworks play in rounds of random length, each moving the emitter to a random point inside the
 * target's box collider, until fireworkDuration is reached. A final, larger burst then plays
 * before every effect is switched off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Particles : MonoBehaviour {
    public GameObject snow;
    public GameObject rain;
    public GameObject leafs;
    public GameObject fireworks;
    public GameObject fireworksTargetCenter;

    public float fireworkDuration;
    float timeSinceStart; 
    public float fireworkIntensity;
    public bool test;
    // Start is called before the first frame update
    void Start(){ DisableAll(); }

    //id: 0:disable all, 1:leafs, 2:rain, 3:snow, 4:fireworks
	public void EnableParticlesWithId(int id){
        // Apart from 0, ids only switch effects on, so an effect stays active until DisableAll
        // runs; an unknown id does nothing.
        if(id == 0){ DisableAll(); }

        if(id == 1){ 
            if(leafs != null){ leafs.SetActive(true); }
        }

        if(id == 2){ 
            if(rain != null){ rain.SetActive(true); }
        }

        if(id == 3){
            if(snow != null){ snow.SetActive(true); }
        }
        
        if(id == 4){
            if(fireworks != null){ 
                fireworks.SetActive(true); 
                StartCoroutine(PlayFireworks());
            }
        }
	}
    // Update is called once per frame
    void Update(){
        
    }
    public IEnumerator PlayFireworks(){
        // Each round waits between 0.1 and 1 second; with fireworkDuration 3 and an average wait
        // of 0.55, about six rounds play before the finale.
        float rand = Random.Range(0.1f, 1);
        ParticleSystem ps = fireworks.GetComponent<ParticleSystem>();
        var em = ps.emission;
        em.enabled = true;
        em.SetBurst(0, new ParticleSystem.Burst(0f, 15, 22, 0, 0.5f));

        yield return new WaitForSeconds(rand);
        fireworks.transform.localPosition = RandomizedPosition();
        timeSinceStart += rand;
        if (timeSinceStart < fireworkDuration){
            // Each round starts a fresh coroutine instead of looping, and the elapsed time carries
            // across rounds in timeSinceStart.
            StartCoroutine(PlayFireworks());
        }else{
            em.SetBurst(0, new ParticleSystem.Burst(0f, 24, 50, 1, 0f));
            yield return new WaitForSeconds(4);
            em.enabled = false;
            DisableAll();
        }
        yield return null;
    }

    Vector3 RandomizedPosition(){
        BoxCollider targetAreaCollider = fireworksTargetCenter.GetComponent<BoxCollider>();
        // Bounds are the target's world position plus the collider's center, plus or minus half
        // its size, with no rotation or scale applied.
        float minX = fireworksTargetCenter.transform.position.x + targetAreaCollider.center.x - targetAreaCollider.size.x/2;
        float maxX = fireworksTargetCenter.transform.position.x + targetAreaCollider.center.x + targetAreaCollider.size.x/2;
        float minY = fireworksTargetCenter.transform.position.y + targetAreaCollider.center.y - targetAreaCollider.size.y/2;
        float maxY = fireworksTargetCenter.transform.position.y + targetAreaCollider.center.y + targetAreaCollider.size.y/2;
        float minZ = fireworksTargetCenter.transform.position.z + targetAreaCollider.center.z - targetAreaCollider.size.z/2;
        float maxZ = fireworksTargetCenter.transform.position.z + targetAreaCollider.center.z + targetAreaCollider.size.z/2;

        Vector3 randomized = new Vector3(Random.Range(minX, maxX), Random.Range(minY, maxY), Random.Range(minZ, maxZ));
        return randomized;
    }

    public void DisableAll(){
        snow.SetActive(false);
        rain.SetActive(false);
        leafs.SetActive(false);
        fireworks.SetActive(false);
        // Resetting the timer lets the next fireworks run last the full duration.
        timeSinceStart = 0;
    }
}
