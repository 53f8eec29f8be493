/*
 * Dresses a character model as one of three opponent looks. Start collects every suit, skin and
 * shoe material under the model (the first child) by name prefix, finds the ball, leg springs,
 * head meshes, hair meshes and facial accessories by fixed hierarchy names, then applies
 * opponentConfigurationId. ConfigurePlayerGfx depends on those references and the material lists,
 * so calling it before Start throws. Ids other than 0, 1 and 2 only hide the ball.
 */
using UnityEngine;
using System.Collections.Generic;

public class OpponentGfxConfiguration : MonoBehaviour
{
#region INPUT_VARIABLES
	public int opponentConfigurationId = 0;

	private GameObject ball;
	private GameObject leftSpring;
	private GameObject rightSpring;

	private GameObject head1;
	private GameObject head2;
	private GameObject head3;
	public Texture head1Texture;
	public Texture head2Texture;
	public Texture head3Texture;

	private GameObject hair1;
	private GameObject hair2;
	private GameObject hair3;
	private GameObject hair4;
	private GameObject hair5;
	
	private GameObject band;
	private GameObject beard;
	private GameObject moustache;
	
	public Texture skin1;
	public Texture skin2;
	public Texture skin3;
	public Texture suit6;
	public Texture shoes4;

	/// <summary>
	/// Keys "suit", "skin" and "shoes" must exist before CheckMaterials runs, since it indexes them
	/// without adding.
	/// </summary>
	private Dictionary<string, List<Material>> materials;

#endregion
	
#region PRIVATE_METHODS

	/// <summary>
	/// Walks depth-first, handling each child's descendants before the child; the transform passed
	/// in is never checked itself, only what lies below it.
	/// </summary>
	private void CheckMaterials(Transform tr, ref Dictionary<string, List<Material>> materialDictionary)
	{
		for (int i = 0; i < tr.childCount; i++)
		{
			CheckMaterials(tr.GetChild(i), ref materialDictionary);
			
			SkinnedMeshRenderer skinnedMeshRenderer = tr.GetChild(i).gameObject.GetComponent<SkinnedMeshRenderer>();
			if (skinnedMeshRenderer != null)
			{
				// Renderer.materials returns this renderer's own instances, so textures set later
				// change only this model.
				for (int j = 0; j < skinnedMeshRenderer.materials.Length; j++)
				{
					// StartsWith matches instanced names that carry a suffix; the first matching
					// prefix wins and other materials are ignored.
					if(skinnedMeshRenderer.materials[j].name.StartsWith("mnb_pl_suit"))
					{
						materialDictionary["suit"].Add(skinnedMeshRenderer.materials[j]);
					}
					else if(skinnedMeshRenderer.materials[j].name.StartsWith("mnb_pl_skin"))
					{
						materialDictionary["skin"].Add(skinnedMeshRenderer.materials[j]);
					}
					else if(skinnedMeshRenderer.materials[j].name.StartsWith("mnb_pl_shoes"))
					{
						materialDictionary["shoes"].Add(skinnedMeshRenderer.materials[j]);
					}
				}
			}
		}
	}

#endregion
	
#region UNITY_METHODS

	// Use this for initialization
	public void Start ()
	{
		materials = new Dictionary<string, List<Material>>();
		materials.Add("suit", new List<Material>());
		materials.Add("skin", new List<Material>());
		materials.Add("shoes", new List<Material>());

		// Assumes the model is the first child of this object.
		Transform model = transform.GetChild(0);

		CheckMaterials(model, ref materials);


		// Only direct children named "ball" and "player" are used; inside "player", the head
		// meshes and the "Bip01" rig are found.
		for (int i = 0; i < model.childCount; i++)
		{
			Transform child = model.GetChild(i);
			if (child.gameObject.name.Equals("ball"))
			{
				ball = child.gameObject;
			}
			else if (child.gameObject.name.Equals("player"))
			{
				for (int j = 0; j < child.childCount; j++)
				{
					Transform child2 = child.GetChild(j);
					if (child2.gameObject.name.Equals("head1"))
					{
						head1 = child2.gameObject;
					}
					else if (child2.gameObject.name.Equals("head2"))
					{
						head2 = child2.gameObject;
					}
					else if (child2.gameObject.name.Equals("head3"))
					{
						head3 = child2.gameObject;
					}
					else if (child2.gameObject.name.Equals("Bip01"))
					{
						// Fixed GetChild(0) steps follow the exact rig layout; Transform.Find
						// returns null when a name is missing, and the .gameObject access then
						// throws.
						Transform body = child2.Find("Bip01 Pelvis").GetChild(0);

						leftSpring = body.Find("Bip01 L Thigh").GetChild(0).GetChild(0).Find("molla_L").gameObject;
						rightSpring = body.Find("Bip01 R Thigh").GetChild(0).GetChild(0).Find("molla_R").gameObject;

						Transform head = body.Find("Bip01 Spine1").GetChild(0).GetChild(0).Find("Bip01 Head");

						band = head.Find("band").gameObject;
						beard = head.Find("beard").gameObject;
						moustache = head.Find("moustache").gameObject;

						hair1 = head.Find("hair1").gameObject; 
						hair2 = head.Find("hair2").gameObject; 
						hair3 = head.Find("hair3").gameObject; 
						hair4 = head.Find("hair4").gameObject; 
						hair5 = head.Find("hair5").gameObject;
					}
				}
			}
		}

		// The method's parameter shadows the field, so a later call with another id does not
		// update opponentConfigurationId.
		ConfigurePlayerGfx(opponentConfigurationId);
	}

	public void ConfigurePlayerGfx(int opponentConfigurationId)
	{
		// The ball is hidden for every id, including unknown ones.
		ball.SetActive(false);

		
		if (opponentConfigurationId == 0)
		{
			leftSpring.SetActive(false);
			rightSpring.SetActive(false);
			// All three looks use the head1 mesh and differ only in texture: id 0 takes
			// head2Texture, id 1 head1Texture, id 2 head3Texture.
			SetHeadMesh(head1, head2Texture);
			SetHairMesh(hair1);
			SetSkin(skin2);
			SetShoes(shoes4);
			SetSuit(suit6);

			beard.SetActive(false);
			band.SetActive(false);
			moustache.SetActive(false);
		}
		else if (opponentConfigurationId == 1)
		{
			leftSpring.SetActive(false);
			rightSpring.SetActive(false);
			SetHeadMesh(head1, head1Texture);
			SetHairMesh(hair2);
			SetSkin(skin1);
			SetShoes(shoes4);
			SetSuit(suit6);

			beard.SetActive(false);
			band.SetActive(false);
			moustache.SetActive(false);
		}
		else if (opponentConfigurationId == 2)
		{
			// Only id 2 shows the leg springs.
			leftSpring.SetActive(true);
			rightSpring.SetActive(true);
			SetHeadMesh(head1, head3Texture);
			SetHairMesh(hair3);
			SetSkin(skin3);
			SetShoes(shoes4);
			SetSuit(suit6);

			beard.SetActive(false);
			band.SetActive(false);
			moustache.SetActive(false);
		}
	}

	private void SetHeadMesh(GameObject kheadType, Texture kHeadTexture)
	{
		// Chosen by reference equality; an object that is none of the three heads changes nothing.
		if (kheadType == head1)
		{
			head1.SetActive(true);
			head2.SetActive(false);
			head3.SetActive(false);
			head1.GetComponent<SkinnedMeshRenderer>().material.mainTexture = kHeadTexture;
		}
		else if (kheadType == head2)
		{
			head1.SetActive(false);
			head2.SetActive(true);
			head3.SetActive(false);	
			head2.GetComponent<SkinnedMeshRenderer>().material.mainTexture = kHeadTexture;

		}
		else if (kheadType == head3)
		{
			head1.SetActive(false);
			head2.SetActive(false);
			head3.SetActive(true);	
			head3.GetComponent<SkinnedMeshRenderer>().material.mainTexture = kHeadTexture;
		}
	}

	private void SetHairMesh(GameObject kHairType)
	{
		// Passing one of the five hair objects leaves exactly that one active; null hides all
		// five.
		hair1.SetActive(kHairType == hair1);
		hair2.SetActive(kHairType == hair2);
		hair3.SetActive(kHairType == hair3);
		hair4.SetActive(kHairType == hair4);
		hair5.SetActive(kHairType == hair5);
	}

	private void SetSkin(Texture kSkin)
	{
		// Every collected skin material gets the texture; an empty list makes this a no-op.
		for (int i = 0; i< materials["skin"].Count; i++)
		{
			materials["skin"][i].mainTexture = kSkin;
		}
	}
	
	private void SetShoes(Texture kShoes)
	{
		for (int i = 0; i< materials["shoes"].Count; i++)
		{
			materials["shoes"][i].mainTexture = kShoes;
		}
	}
	
	private void SetSuit(Texture kSuit)
	{
		for (int i = 0; i< materials["suit"].Count; i++)
		{
			materials["suit"][i].mainTexture = kSuit;
		}
	}
#endregion
}
