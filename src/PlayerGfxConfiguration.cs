/*
 * Dresses a rigged character model as one of six selectable characters by showing one head and
 * hair mesh and swapping textures on its materials. Start finds the meshes by name under the first
 * child's hierarchy, gathers skinned-mesh materials into four groups by material name prefix,
 * applies the character in PlayerData.playerId, and refreshes the start page if the UI's active
 * page is StartPage. ConfigurePlayerGfx can switch character later, but only after Start, because
 * the texture setters read the groups Start builds. SetLockedTexture overwrites materials with one
 * texture, and GetPlayerName maps an index to a localized name.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerGfxConfiguration : MonoBehaviour {

	/// <summary>
	/// Component on the same GameObject; SetHeadMesh passes it the current id and the chosen head.
	/// </summary>
	private FaceGfxConfiguration	faceGfxConfiguration;
	private int						playerId;

	// Meshes available
	private GameObject				ball;
	private GameObject				leftSpring;
	private GameObject				rightSpring;
	private GameObject				head1;
	private GameObject				head2;
	private GameObject				head3;
	
	private GameObject				hair1;
	private GameObject				hair2;
	private GameObject				hair3;
	private GameObject				hair4;
	private GameObject				hair5;
	
	private GameObject				band;
	private GameObject				beard;
	private GameObject				moustache;
	
	// Textures
	public Texture					skin1;
	public Texture					skin2;
	public Texture					skin3;
	public Texture					skin5;
	
	public Texture					suit1;
	public Texture					suit2;
	public Texture					suit3;
	public Texture					suit4;
	public Texture					suit5;
	public Texture					suit7;
	
	public Texture					shoes1;
	public Texture					shoes2;
	public Texture					shoes3;
	
	public Texture					hair1Texture;
	public Texture					hair2Texture;
	public Texture					hair3Texture;
	public Texture					hair4Texture;
	public Texture					hair5Texture;
	
	public Texture					bandTexture;
	public Texture					beardTexture;
	public Texture					moustacheTexture;
	
	// UTILITIES
	private Dictionary<string, List<Material>>	materials; // where I store all my materials for each type i'm interested in !!!
	
	
	/// <summary>
	/// Walks every descendant of tr depth first, but not tr itself. Each descendant with a
	/// SkinnedMeshRenderer has its materials sorted into the four lists by name prefix, and
	/// materials matching no prefix are skipped. The dictionary must already hold the keys suit,
	/// skin, shoes and hair, because they are indexed directly. Renderer.materials returns
	/// per-renderer instances, so textures later set on the stored materials change only this
	/// character.
	/// </summary>
	private void CheckMaterials ( Transform tr, ref Dictionary<string, List<Material>> materialDictionary)
	{
		// Get to the lowest level of child for this transform
		for (int i = 0; i < tr.childCount; i++)
		{
			// Recursing before reading the child's own renderer means deeper materials are added
			// to the lists first.
			CheckMaterials (tr.GetChild (i), ref materialDictionary);
			
			// Get the skinned renderer of this child (if exists)
			SkinnedMeshRenderer renderer = tr.GetChild (i).gameObject.GetComponent<SkinnedMeshRenderer> ();
			
			// If the renderer exists add the materials !
			if (renderer != null)
			{	
	            for (int j = 0; j < renderer.materials.Length; ++j)
	            {
	                if (renderer.materials[j].name.StartsWith("mnb_pl_suit"))
	                {
	                    materialDictionary["suit"].Add(renderer.materials[j]);
	                }
	                else if (renderer.materials[j].name.StartsWith("mnb_pl_skin"))
	                {
	                    materialDictionary["skin"].Add(renderer.materials[j]);
	                }
	                else if (renderer.materials[j].name.StartsWith("mnb_pl_shoes"))
	                {
	                    materialDictionary["shoes"].Add(renderer.materials[j]);
	                }
	                else if (renderer.materials[j].name.StartsWith("mnb_pl_hair"))
	                {
	                    materialDictionary["hair"].Add(renderer.materials[j]);
	                }
	            }
	        }
		}
	}

	// Use this for initialization
	void Start () {	
		// Get the head gfx configuration for the face mesh !
		faceGfxConfiguration = GetComponent<FaceGfxConfiguration>();
		
		// Create all elements for the materials dictionary
		materials = new Dictionary<string, List<Material>>();
		materials.Clear();
		
		materials.Add("suit", new List<Material>() );
		materials.Add("skin", new List<Material>() );
		materials.Add("shoes", new List<Material>() );
		materials.Add("hair", new List<Material>() );
		
		// THIS IS THE CORRECT WAY TO DO IT
		Transform tr = transform.GetChild(0);
		
		// collect all available materials for this character ! !
		CheckMaterials (tr, ref materials );
		
		// Now i do know what is the transform for my obect ! SO i do get all the correct components to configure myself !
		for (int i = 0; i < tr.childCount; ++i)
		{
			// Only direct children of the model root are matched by name: the one named ball
			// becomes the ball, and the one named player holds the heads and the skeleton.
			Transform child = tr.GetChild(i);
			
			if (child.gameObject.name.Equals("ball"))
			{
				ball = child.gameObject;
			}		
			else if (child.gameObject.name.Equals("player"))
			{
				for (int j = 0; j < child.childCount; ++j)
				{
					Transform childOfChild = child.GetChild(j);
					
					if (childOfChild.gameObject.name.Equals("head1"))
					{
						head1 = childOfChild.gameObject;
					} 
					else if (childOfChild.gameObject.name.Equals("head2"))
					{
						head2 = childOfChild.gameObject;
					} 
					else if (childOfChild.gameObject.name.Equals("head3"))
					{
						head3 = childOfChild.gameObject;
					} 
					else if (childOfChild.gameObject.name.Equals("Bip01"))
					{
						// The bone path is fixed: the spine is the pelvis's first child, each
						// spring sits two levels below its thigh, and the head bone sits two
						// levels below Spine1. Any missing name makes Find return null, and the
						// next call throws, leaving the remaining fields unset.
						Transform spine = childOfChild.Find("Bip01 Pelvis").GetChild(0);
						leftSpring = spine.Find("Bip01 L Thigh").GetChild(0).GetChild(0).Find("molla_L").gameObject;
						rightSpring = spine.Find("Bip01 R Thigh").GetChild(0).GetChild(0).Find("molla_R").gameObject;
						
						Transform head = spine.Find("Bip01 Spine1").GetChild(0).GetChild(0).Find("Bip01 Head");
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
		
		// Configure the selected player
		ConfigurePlayerGfx (PlayerData.playerId);

		// At this point the avatar has been selected, so we should update the player names you know stupud !
		UIManager2 uimanager = Manager<UIManager2>.Get();
		// Runs after ConfigurePlayerGfx, so the start page refreshes its selection with this model
		// already dressed; on any other page nothing is refreshed.
		if (uimanager.ActivePageName == "StartPage")
			uimanager.ActivePage.GetComponent<StartPage>().UpdatePlayerSelection ();
	}
	
	
	/// <summary>
	/// Shows the ball only on an object tagged player_selection and always hides both springs. For
	/// ids 0 to 5 it then picks a head, a hair mesh or none, and skin, shoe and suit textures, and
	/// turns beard, band and moustache on or off. Any other id changes only the ball and springs.
	/// Beard, band and moustache are not null-checked, so the skeleton search in Start must have
	/// found them.
	/// </summary>
	public void ConfigurePlayerGfx( int kPlayerId)
	{
		playerId = kPlayerId;
		
		if( ball )
			ball.SetActive( gameObject.CompareTag("player_selection"));
		
		if( leftSpring )
			leftSpring.SetActive(false);
		
		if( rightSpring )
			rightSpring.SetActive(false);
		
		if( kPlayerId == 0 )
		{
			SetHeadMesh(head2);
			SetHairMesh(null, null);
			SetSkin(skin1);
			SetShoes(shoes1);
			SetSuit(suit1);
			
			beard.SetActive(false);
			band.SetActive(false);
			moustache.SetActive(false);
		
		} else if (playerId == 1) {
			
			SetHeadMesh(head1);
			SetHairMesh(hair3, hair3Texture);
			SetSkin(skin1);
			SetShoes(shoes2);
			SetSuit(suit2);
			
			beard.SetActive(true);
			// MeshRenderer.materials yields this renderer's own material instances, so the beard
			// texture change does not spread to other objects sharing the material.
			beard.GetComponent<MeshRenderer>().materials[0].mainTexture = beardTexture;
			band.SetActive(false);
			moustache.SetActive(false);
									
		} else if (playerId == 2) {
			
			SetHeadMesh(head1);
			SetHairMesh(null, null);
			SetSkin(skin3);
			SetShoes(shoes3);
			SetSuit(suit3);
			
			beard.SetActive(false);
			band.SetActive(true);
			band.GetComponent<MeshRenderer>().materials[0].mainTexture = bandTexture;
			moustache.SetActive(true);
			moustache.GetComponent<MeshRenderer>().materials[0].mainTexture = moustacheTexture;
						
		} else if (playerId == 3) {
			
			SetHeadMesh(head3);
			SetHairMesh(hair1, hair1Texture);
			SetSkin(skin2);
			SetShoes(shoes1);
			SetSuit(suit4);
			
			beard.SetActive(false);
			band.SetActive(false);
			moustache.SetActive(false);
			
		} else if (playerId == 4) {
			
			SetHeadMesh(head2);
			SetHairMesh(hair4, hair4Texture);
			SetSkin(skin1);
			SetShoes(shoes3);
			SetSuit(suit5);
			
			beard.SetActive(false);
			band.SetActive(false);
			moustache.SetActive(false);
					
		} else if (playerId == 5) {
			
			SetHeadMesh(head2);
			SetHairMesh(hair5, hair5Texture);
			SetSkin(skin5);
			SetShoes(shoes2);
			SetSuit(suit7);
			
			beard.SetActive(false);
			band.SetActive(false);
			moustache.SetActive(false);
			
		}
	}
	
	
	/// <summary>
	/// If any of the three heads was not found, the whole call is skipped with a warning, including
	/// the face setup. Otherwise exactly the head equal to kHeadType is shown, and passing null or
	/// another object hides all three.
	/// </summary>
	private void SetHeadMesh( GameObject kHeadType)
	{
		if( head1 == null || head2 == null || head3 == null )
		{
			Debug.LogWarning("a head is NULL in the inspector !");
			return;
		}
		
		head1.SetActive( head1 == kHeadType?true:false );
		head2.SetActive( head2 == kHeadType?true:false );
		head3.SetActive( head3 == kHeadType?true:false );
		
		// Configure the face !!! setup !!!
		faceGfxConfiguration.SetCurrentFace(playerId, kHeadType);
	}
	
	
	/// <summary>
	/// Shows only the hair equal to kHairType and gives its first material hairTxt; with null, as
	/// for players 0 and 2, all five are hidden and no texture is set. If any hair was not found,
	/// nothing changes. Example: player 4 passes hair4, so hair4 alone becomes active and gets
	/// hair4Texture.
	/// </summary>
	private void SetHairMesh( GameObject kHairType, Texture hairTxt)
	{
		if( hair1 == null || hair2 == null || hair3 == null || hair4 == null || hair5 == null )
		{
			Debug.LogWarning ("a hair is NULL in the inspector !");
			return;
		}
		
		hair1.SetActive( kHairType==hair1?true:false );
		hair2.SetActive( kHairType==hair2?true:false );
		hair3.SetActive( kHairType==hair3?true:false );
		hair4.SetActive( kHairType==hair4?true:false );
		hair5.SetActive( kHairType==hair5?true:false );
		
		// activeSelf reflects the SetActive calls just made, so only the chosen hair is textured.
		if( hair1.activeSelf )
			hair1.GetComponent<MeshRenderer>().materials[0].mainTexture = hairTxt;
		if( hair2.activeSelf )
			hair2.GetComponent<MeshRenderer>().materials[0].mainTexture = hairTxt;
		if( hair3.activeSelf )
			hair3.GetComponent<MeshRenderer>().materials[0].mainTexture = hairTxt;
		if( hair4.activeSelf )
			hair4.GetComponent<MeshRenderer>().materials[0].mainTexture = hairTxt;
		if( hair5.activeSelf )
			hair5.GetComponent<MeshRenderer>().materials[0].mainTexture = hairTxt;
	}
	
	
	/// <summary>
	/// Replaces the texture only on skin materials that already have one, leaving untextured skin
	/// materials alone. SetShoes and SetSuit below replace it on every non-null material in their
	/// group instead. A null texture leaves everything unchanged, and calling this before Start
	/// throws because materials is still null.
	/// </summary>
	private void SetSkin(Texture kSkin)
	{
		if( materials.Count <= 0 ) return;
		if( kSkin == null ) return;
			
		int count = materials["skin"].Count;
		for(int i = 0; i < count; ++i )
		{
            if (materials["skin"][i] != null && materials["skin"][i].mainTexture != null)
            {
                materials["skin"][i].mainTexture = kSkin;
            }
		}
	}
	
	
	private void SetShoes(Texture kShoes)
	{
		if( materials.Count <= 0 ) return;
		if( kShoes == null ) return;
		
		int count = materials["shoes"].Count;
		for(int i = 0; i < count; ++i )
        {
            if (materials["shoes"][i] != null)
            {
                materials["shoes"][i].mainTexture = kShoes;
            }
        }
    }
	
	
	private void SetSuit(Texture kSuit)
	{
		if( materials.Count <= 0 ) return;
		if( kSuit == null ) return;
		
		int count = materials["suit"].Count;
		for(int i = 0; i < count; ++i )
        {
            if (materials["suit"][i] != null)
            {
                materials["suit"][i].mainTexture = kSuit;
            }
        }
    }
	
	/// <summary>
	/// ball is used without a check, so this throws if Start found no child named ball.
	/// </summary>
	public void SetBallTexture( Texture kBallTexture)
	{
		ball.GetComponent<MeshRenderer>().material.mainTexture = kBallTexture;
	}
	
	public Texture LockedTexture;
	public Texture BallTexture;
	
	/// <summary>
	/// Does nothing without a LockedTexture. With bShow false, it takes the first object in the
	/// scene tagged player_ball, not necessarily this model's ball, and sets its first material
	/// back to BallTexture; the body keeps its current textures. With bShow true, every material on
	/// active skinned and plain meshes under this object gets LockedTexture.
	/// GetComponentsInChildren skips inactive objects, so hidden heads and hair keep theirs.
	/// </summary>
	public void SetLockedTexture( bool bShow )
	{
		if (LockedTexture == null)
			return;
		
		if( bShow == false )
		{
			GameObject.FindGameObjectWithTag("player_ball").renderer.materials[0].mainTexture = BallTexture;
			return;
		}
		
		SkinnedMeshRenderer[] skinMeshes = GetComponentsInChildren<SkinnedMeshRenderer>();
		int length = skinMeshes.Length;
		for( int i = 0; i < length; ++ i )
		{
			for (int j = 0; j < skinMeshes[i].materials.Length; ++j)
				skinMeshes[i].materials[j].mainTexture = LockedTexture;
		}
		
		MeshRenderer[] meshes = GetComponentsInChildren<MeshRenderer>();
		length = meshes.Length;
		for( int i = 0; i < length; ++ i )
		{
			for (int j = 0; j < meshes[i].materials.Length; ++j)
				meshes[i].materials[j].mainTexture = LockedTexture;
		}
	}
	
	/// <summary>
	/// Indexes 0 to 5 map to the localization keys {character_name_1} to {character_name_6}, one
	/// above the index; any other index returns INVALID NAME. Index 0 reaches the same result
	/// through the final return.
	/// </summary>
	public string GetPlayerName(int iIndex)
	{
		string name = "INVALID NAME";
		if (iIndex == 0)
		{
			name = Manager<GameManager>.Get().localizationsManager.GetString ("{character_name_1}");
		}
		else if (iIndex == 1)
		{
			return Manager<GameManager>.Get().localizationsManager.GetString ("{character_name_2}");
		}
		else if (iIndex == 2)
		{
			return Manager<GameManager>.Get().localizationsManager.GetString ("{character_name_3}");
		}
		else if (iIndex == 3)
		{
			return Manager<GameManager>.Get().localizationsManager.GetString ("{character_name_4}");
		}
		else if (iIndex == 4)
		{
			return Manager<GameManager>.Get().localizationsManager.GetString ("{character_name_5}");
		}
		else if (iIndex == 5)
		{
			return Manager<GameManager>.Get().localizationsManager.GetString ("{character_name_6}");
		}
		
		return name;
	}
	
}
