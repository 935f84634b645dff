/*
 * Pools every projectile and spell effect the player can fire, and hands the pooled objects out
 * and takes them back, so Add and Update create no new effect objects. The ContentManager
 * constructor builds these objects once. Add picks pooled objects by a numeric weapon code and
 * starts them from the player's position, facing and armour. Each is started along a trajectory
 * read at construction from embedded text resources, then appended to ArmiDaPassare, which Add
 * also returns. Multi-part spells fire only when their whole pool is free, then hand out every
 * piece at once, staggered with start delays and position offsets. Update later scans the caller's
 * live list: it moves each inactive weapon into the caller's off list and back into the pool
 * matching its name code, then drops it from the live list.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

using System.IO;

#endregion

namespace Cast_Of_The_Seven_Godsends
{
	class WeaponManager
	{
		
		/// <summary>
		/// Free objects of each effect. Add removes an object from its list when it hands it out,
		/// and Update re-adds it when it reports itself inactive. So a list's Count is how many of
		/// that effect are ready to fire.
		/// </summary>
		List<Brandistocco> Brandistocco = new List<Brandistocco>(3);
		/// <summary>
		/// Holds Brandistocco objects that Update returns under name code 34 rather than 1, kept
		/// apart from the main Brandistocco pool.
		/// </summary>
		List<Brandistocco> ThreeWay = new List<Brandistocco>();
		List<Lamarotante> LamaRotante = new List<Lamarotante>(4);
		List<Spada> Spada = new List<Spada>(3);
		List<Falcetta> Falcetta = new List<Falcetta>(5);
		List<PallaDraghetto> PallaDraghetto = new List<PallaDraghetto>(5);
		List<FuocoSpadaEsploso> FuocoSpadaEsploso = new List<FuocoSpadaEsploso>();
		List<TsunamiDiSangue> TsunamiDiSangue = new List<TsunamiDiSangue>();
		List<SciameInsetti> SciameInsetti = new List<SciameInsetti>();
		List<TentacoliMagici> TentacoliMagici = new List<TentacoliMagici>();
		/// <summary>
		/// Single-instance effects, like the two at 40 and 41, have no pool; their own isActive
		/// flag decides whether Add may start them again.
		/// </summary>
		PiagheMagicSpirit PiagheMagicSpirit;
		List<DragoFuoco> DragoFuoco = new List<DragoFuoco>();
		List<TempestaDiFuoco> TempestaDiFuoco = new List<TempestaDiFuoco>();
		List<ColonnaFuoco> ColonnaFuoco = new List<ColonnaFuoco>();
		DemoneFuocoMagia DemoneFuocoMagia;
		BarrieraFuoco BarrieraFuoco;
		/// <summary>
		/// Output of Add. The same list object is handed back through the out parameter on every
		/// call, so a caller holding it sees later additions and a later Clear unless it copies the
		/// entries.
		/// </summary>
		public List<Weapon> ArmiDaPassare = new List<Weapon>(30);
		/// <summary>
		/// Matches weapons that have finished; Update uses it to drop them from the live list.
		/// </summary>
		Predicate<Weapon> P = item => !item.isActive;
		/// <summary>
		/// These lists are replaced in the constructor by the ones loadWeaponTraiettoria returns.
		/// They are passed by ref to StartUp and loadTraiettoria, so every weapon started with a
		/// given trajectory receives the same list object.
		/// </summary>
		List<Vector2> traiettoriaLoadedH = new List<Vector2>(1);
		List<Vector2> traiettoriaLoadedD = new List<Vector2>(1);
		List<Vector2> traiettoriaLoadedHLamaRotante = new List<Vector2>(20);
		List<Vector2> traiettoriaLoadedVLamaRotante = new List<Vector2>(20);
		List<Vector2> traiettoriaLoadedHMartello = new List<Vector2>(10);
		List<Vector2> traiettoriaLoadedVMartello = new List<Vector2>(5);
		List<Vector2> traiettoriaLoadedHMazzafrusto = new List<Vector2>(11);
		List<Vector2> traiettoriaDragoGhiaccio = new List<Vector2>(17);
		List<Vector2> traiettoriaDragoFuoco = new List<Vector2>(100);
		List<Vector2> traiettoriaInsetti = new List<Vector2>(11);
		List<Vector2> traiettoriaAculeoUno = new List<Vector2>(15);
		List<Vector2> traiettoriaAculeoDue = new List<Vector2>(15);
		List<Vector2> traiettoriaUpAculeoUno = new List<Vector2>(15);
		List<Vector2> traiettoriaUpAculeoDue = new List<Vector2>(15);
		List<Vector2> traiettoriaTsunami = new List<Vector2>(12);
		List<Vector2> traiettoriaMagiaInsetti = new List<Vector2>(11);
		List<Vector2> traiettoriaCerchioFuoco = new List<Vector2>(58);
		List<Vector2> traiettoriaFlamer = new List<Vector2>(22);
		List<Vector2> traiettoriaFoglia1 = new List<Vector2>(40);
		List<Vector2> traiettoriaFoglia2 = new List<Vector2>(40);
		List<Vector2> traiettoriaCurvaBasso = new List<Vector2>(16);
		List<Vector2> traiettoriaSpettro = new List<Vector2>(25);
		List<Vector2> traiettoriaYeti = new List<Vector2>(2);
		List<Vector2> traiettoriaColonnaFuoco = new List<Vector2>(2);
		List<Vector2> traiettoriaCurvaAlto = new List<Vector2>(7);
		List<Vector2> traiettoriaBoomerang = new List<Vector2>(18);
		List<Vector2> traiettoriaTornado = new List<Vector2>(17);
		List<Vector2> traiettoriaElettroBat = new List<Vector2>(65);
		List<Vector2> traiettoriaElettroBatMagia1 = new List<Vector2>(35);
		List<Vector2> traiettoriaElettroBatMagia2 = new List<Vector2>(56);
		List<Vector2> traiettoriaElettroBatMagia3 = new List<Vector2>(58);
		List<Vector2> traiettoriaElettroDrago = new List<Vector2>(8);
		List<Vector2> traiettoriaElettroSfera = new List<Vector2>(16);
		List<Vector2> traiettoriaCorvo = new List<Vector2>(26);
		List<Vector2> traiettoriaStella = new List<Vector2>(24);
		List<Vector2> traiettoriaBombaFuoco = new List<Vector2>(7);
		List<Vector2> traiettoriaMazzaGhiaccioAlto = new List<Vector2>(23);

        List<Weapon> falcetta = new List<Weapon>(1);
		List<Weapon> palladrago = new List<Weapon>(1);
		List<Weapon> pallademonpod = new List<Weapon>(1);
		List<Weapon> pallaelettro = new List<Weapon>(1);
		
		/// <summary>
		/// Leaves every pool empty, the single-instance effects null and every trajectory empty.
		/// Pooled cases of Add then hand out nothing, and the single-instance cases need the
		/// ContentManager constructor to have run.
		/// </summary>
		public WeaponManager()
        {}
		
		/// <summary>
		/// Creates every pooled object up front. The counts matter beyond capacity: Add fires the
		/// tsunami (5), insects (5), tentacles (16), dragon (18), meteors (16) and fire columns (2)
		/// only when the pool Count equals exactly these numbers. Changing a count here therefore
		/// needs the matching check and loop bounds in Add changed too.
		/// </summary>
		public WeaponManager(ContentManager cm)
		{
			
			
			for(int i =0; i <3; i++)
				Brandistocco.Add(new Brandistocco(cm));
			
			// Nine Brandistocco objects for the pool that Update fills under name code 34.
			for(int i =0; i <9; i++)
				ThreeWay.Add(new Brandistocco(cm));
			
			
			for(int i =0; i <4; i++)
				LamaRotante.Add(new Lamarotante(cm));
			
			for(int i =0; i <3; i++)
				Spada.Add(new Spada(cm));
			
						
			for(int i =0; i <5; i++)
				Falcetta.Add(new Falcetta(cm));
			
						
			for(int i =0; i <5; i++)
				PallaDraghetto.Add(new PallaDraghetto(cm));
			
			// Add hands FuocoSpadaEsploso pieces out one per call, so nine lets up to nine of them
			// be in play at once.
			for(int i =0; i <9; i++)
				FuocoSpadaEsploso.Add(new FuocoSpadaEsploso(cm));
			
			for(int i = 0; i < 5; i++)
				TsunamiDiSangue.Add(new TsunamiDiSangue(cm));
			
			for(int i = 0; i < 5; i++)
				SciameInsetti.Add(new SciameInsetti(cm));
			
			for(int i = 0; i < 16; i++)
				TentacoliMagici.Add(new TentacoliMagici(cm));
			
			PiagheMagicSpirit = new PiagheMagicSpirit(cm);
			
			for(int i = 0; i < 18; i++)
				DragoFuoco.Add(new DragoFuoco(cm));
			
			for(int i = 0; i < 16; i++)
				TempestaDiFuoco.Add(new TempestaDiFuoco(cm));
			
			for(int i = 0; i < 2; i++)
				ColonnaFuoco.Add(new ColonnaFuoco(cm));

			DemoneFuocoMagia = new DemoneFuocoMagia(cm);
			BarrieraFuoco = new BarrieraFuoco(cm);
			
			
			
			//trajectory is taken from files in this way only at game first starts
			traiettoriaLoadedH = loadWeaponTraiettoria("Traiettoria_H_Lineare.txt", cm)	;
			// Each file becomes a list of non-zero points; a missing resource or a malformed line
			// throws here, during construction.
			traiettoriaLoadedD = loadWeaponTraiettoria("Traiettoria_V_basso_Lineare.txt", cm)	;
			traiettoriaLoadedHLamaRotante = loadWeaponTraiettoria("trLamaR.txt", cm)	;
			
			traiettoriaLoadedVLamaRotante = loadWeaponTraiettoria("trLamaV.txt", cm)	;
			traiettoriaLoadedHMartello = loadWeaponTraiettoria("trMartello.txt", cm)	;
			traiettoriaLoadedVMartello = loadWeaponTraiettoria("trMartelloV.txt", cm)	;
			traiettoriaLoadedHMazzafrusto = loadWeaponTraiettoria("trMazzafrustoR.txt", cm)	;
			traiettoriaDragoGhiaccio = loadWeaponTraiettoria("trDragoGhiaccio.txt", cm);
			
			traiettoriaInsetti = loadWeaponTraiettoria("trInsettiH.txt", cm);
			traiettoriaTsunami = loadWeaponTraiettoria("trTsunamiSangue.txt", cm);
			traiettoriaAculeoUno = loadWeaponTraiettoria("trAculeoUno.txt", cm);
			traiettoriaAculeoDue = loadWeaponTraiettoria("trAculeoDue.txt", cm);
			traiettoriaUpAculeoUno = loadWeaponTraiettoria("trAculeoUpOne.txt", cm);
			traiettoriaUpAculeoDue = loadWeaponTraiettoria("trAculeoUpTwo.txt", cm);
			traiettoriaMagiaInsetti = loadWeaponTraiettoria("trMagiaInsetti.txt", cm);
			
			traiettoriaDragoFuoco = loadWeaponTraiettoria("trDragoFuoco1.txt", cm);
			traiettoriaCerchioFuoco = loadWeaponTraiettoria("trCerchioFuoco.txt", cm);
			traiettoriaFlamer = loadWeaponTraiettoria("trFlamer.txt", cm);
			traiettoriaFoglia1 = loadWeaponTraiettoria("trFoglia1.txt", cm);
			traiettoriaFoglia2 = loadWeaponTraiettoria("trFoglia2.txt", cm);
			traiettoriaCurvaBasso = loadWeaponTraiettoria("trCurvaBasso.txt", cm);
			traiettoriaSpettro = loadWeaponTraiettoria("trSpettr2.txt", cm);
			traiettoriaYeti = loadWeaponTraiettoria("Traiettoria_Yeti.txt", cm);
			traiettoriaColonnaFuoco = loadWeaponTraiettoria("trColonnaFuoco.txt", cm);
			traiettoriaCurvaAlto = loadWeaponTraiettoria("trCurvaAlto.txt", cm);
			
			traiettoriaBoomerang = loadWeaponTraiettoria("trBoomerang.txt", cm);
			traiettoriaTornado = loadWeaponTraiettoria("trTornado.txt", cm);
			traiettoriaElettroBat = loadWeaponTraiettoria("trBat.txt", cm);
			traiettoriaElettroBatMagia1 = loadWeaponTraiettoria("trMagiaBat1.txt", cm);
			traiettoriaElettroBatMagia2 = loadWeaponTraiettoria("trMagiaBat2.txt", cm);
			traiettoriaElettroBatMagia3 = loadWeaponTraiettoria("trMagiaBat3.txt", cm);
			traiettoriaElettroDrago = loadWeaponTraiettoria("trDragoElettrico.txt", cm);
			traiettoriaElettroSfera = loadWeaponTraiettoria("trElettrosfera.txt", cm);
			traiettoriaCorvo = loadWeaponTraiettoria("trCorvo.txt", cm);
			traiettoriaStella = loadWeaponTraiettoria("trStella.txt", cm);
			
			traiettoriaBombaFuoco = loadWeaponTraiettoria("trFireBomb.txt", cm);
			traiettoriaMazzaGhiaccioAlto = loadWeaponTraiettoria("trMazzaGhiaccio.txt", cm);
		}

		public List<Vector2> loadWeaponTraiettoria(string fileTraiet, ContentManager cm)
        {
            List<Vector2> traiettoria = new List<Vector2>(100);
            // GetManifestResourceStream returns null when no resource has that name, and the
            // StreamReader constructor then throws ArgumentNullException. Every file must
            // therefore be embedded under this folder with exactly this name.
            TextReader tr = new StreamReader(System.Reflection.Assembly.GetExecutingAssembly().
                GetManifestResourceStream("Cast_Of_The_Seven_Godsends.traiettorie." + fileTraiet));
            string line;
            while ((line = tr.ReadLine()) != null)
            {
                // Only the first two fields are read. A line with no comma makes v2[1] throw
                // IndexOutOfRangeException, and an empty line makes float.Parse throw
                // FormatException, so the files must hold no blank lines. Parsing follows the
                // current culture's number format.
                String[] v2 = line.Split(new char[] { ',' });
                float x = float.Parse(v2[0]);
                float y = float.Parse(v2[1]);
                traiettoria.Add(new Vector2(x, y));
            }
            // Removes every (0,0) point wherever it appears, so a zero step written in a file
            // never reaches a weapon.
            traiettoria = traiettoria.Where(x => x != Vector2.Zero).ToList();
            tr.Close();
            tr.Dispose();
            return traiettoria;
        }

		/// <summary>
		/// Shared by all instances; only the meteor case uses it, to scatter start positions,
		/// delays and speeds.
		/// </summary>
		static Random n = new Random();
		
		//called from game1 to put the effects back to animation list
		public void Update(List<Weapon> offWeapons, List<Weapon> weapons)
 		{
			// First pass: each finished weapon is copied to offWeapons and, by its name code, back
			// to its pool. Codes 24, 33 and 35 are single objects, so only their flag is set. A
			// weapon whose code has no branch still goes to offWeapons and is removed from weapons
			// below, but it joins no pool, so Add cannot hand it out again.
			for(int i = 0; i < weapons.Count; i++)
			{
				if(weapons[i].isActive == false)
				{
					offWeapons.Add(weapons[i]);
					
					// The casts must match the pool types; a name code set on an object of another
					// class makes the cast throw InvalidCastException.
					if (weapons[i].name == 1)
						Brandistocco.Add((Brandistocco)weapons[i]);
					
					else if (weapons[i].name == 2)
						LamaRotante.Add((Lamarotante)weapons[i]);
					
					else if (weapons[i].name == 34)
						ThreeWay.Add((Brandistocco)weapons[i]);
					
					else if (weapons[i].name == 3)
						Spada.Add((Spada)weapons[i]);
					
					else if (weapons[i].name == 99)
						Falcetta.Add((Falcetta)weapons[i]);
					
					else if (weapons[i].name == 100)
						PallaDraghetto.Add((PallaDraghetto)weapons[i]);
					
					else if (weapons[i].name == 36)
						FuocoSpadaEsploso.Add((FuocoSpadaEsploso)weapons[i]);
					
					else if (weapons[i].name == 20)
						TsunamiDiSangue.Add((TsunamiDiSangue)weapons[i]);
					
					else if (weapons[i].name == 21)
						SciameInsetti.Add((SciameInsetti)weapons[i]);
					
					else if (weapons[i].name == 23)
						TentacoliMagici.Add((TentacoliMagici)weapons[i]);
					
					else if (weapons[i].name == 24)
						PiagheMagicSpirit.isActive = false;
					
					else if (weapons[i].name == 30)
						DragoFuoco.Add((DragoFuoco)weapons[i]);
					
					else if (weapons[i].name == 31)
						TempestaDiFuoco.Add((TempestaDiFuoco)weapons[i]);
					
					else if (weapons[i].name == 32)
						ColonnaFuoco.Add((ColonnaFuoco)weapons[i]);
					
					else if (weapons[i].name == 33)
						DemoneFuocoMagia.isActive = false;
					
					else if (weapons[i].name == 35)
						BarrieraFuoco.isActive = false;
					
				}
			}
			
			// Second pass walks backwards so RemoveAt does not shift entries not yet checked.
			// Removal is kept out of the forward first pass for the same reason.
			for(int i = weapons.Count - 1; i >= 0; i--)
			{
				if(P(weapons[i]))
					weapons.RemoveAt(i);
			}
		}
			
		
		/// <summary>
		/// Hands out one shot, or one whole spell, for weaponType and appends it to ArmiDaPassare.
		/// With deleteTemp false the list keeps earlier entries, so several calls can build one
		/// batch. When the needed pool is short nothing is added, and Arma still returns the list.
		/// </summary>
		public void Add(bool deleteTemp, Vector2 kandarPos, Vector2 cameraPos, float zoom, int facing, int weaponType, int armourWear, bool isDucking, bool hasGiroscopio, int verticalShotDirection, int VerticalShotDir, out List<Weapon> Arma)
		{
			if(deleteTemp){
               ArmiDaPassare.Clear();
            }
                		
						
			switch (weaponType)
			{
					//falcetta
				case 99:
					// Single shots take the first free object, start it along the straight
					// horizontal and downward trajectories, and move it from pool to output. With
					// an empty pool the shot is skipped.
					if(Falcetta.Count > 0)
					{
						Falcetta[0].StartUp(kandarPos , armourWear, facing, isDucking, verticalShotDirection, VerticalShotDir, hasGiroscopio, ref traiettoriaLoadedH, ref traiettoriaLoadedD);
						ArmiDaPassare.Add(Falcetta[0]);
						Falcetta.RemoveAt(0);
					}
					Arma = ArmiDaPassare;
					break;
					//palla drago
				case 100:
					if(PallaDraghetto.Count > 0)
					{
						PallaDraghetto[0].StartUp(kandarPos , armourWear, facing, isDucking, verticalShotDirection, VerticalShotDir, hasGiroscopio, ref traiettoriaLoadedH, ref traiettoriaLoadedD);
						ArmiDaPassare.Add(PallaDraghetto[0]);
						PallaDraghetto.RemoveAt(0);
					}
					Arma = ArmiDaPassare;
					break;
					
			//brandistocco
				case 1:
					if(Brandistocco.Count > 0)
					{
						// Demon_Of_Flame armour swaps the horizontal path for the flamer path; the
						// downward path stays the same.
						if (armourWear == (int)KandarArmor.Demon_Of_Flame)
							Brandistocco[0].StartUp(kandarPos , armourWear, facing, isDucking, verticalShotDirection, VerticalShotDir, hasGiroscopio, ref traiettoriaFlamer, ref traiettoriaLoadedD);
						else
							Brandistocco[0].StartUp(kandarPos , armourWear, facing, isDucking, verticalShotDirection, VerticalShotDir, hasGiroscopio, ref traiettoriaLoadedH, ref traiettoriaLoadedD);
						
						ArmiDaPassare.Add(Brandistocco[0]);
						Brandistocco.RemoveAt(0);
						
					}
					Arma = ArmiDaPassare;
					break;
				
					//lama rotante
				case 2:
					if(LamaRotante.Count > 0)
					{
						// Three variants: Spirit_Of_Time_Space uses the insect path,
						// Demon_Of_Flame the fire circle with the vertical blade path, and any
						// other armour the two rotating-blade paths.
						if (armourWear == (int)KandarArmor.Spirit_Of_Time_Space)
							LamaRotante[0].StartUp(kandarPos , armourWear, facing, isDucking, verticalShotDirection, VerticalShotDir, hasGiroscopio, ref traiettoriaInsetti, ref traiettoriaLoadedD);
						else if (armourWear == (int)KandarArmor.Demon_Of_Flame)
							LamaRotante[0].StartUp(kandarPos , armourWear, facing, isDucking, verticalShotDirection, VerticalShotDir, hasGiroscopio, ref traiettoriaCerchioFuoco, ref traiettoriaLoadedVLamaRotante);
						else
							LamaRotante[0].StartUp(kandarPos , armourWear, facing, isDucking, verticalShotDirection, VerticalShotDir, hasGiroscopio, ref traiettoriaLoadedHLamaRotante, ref traiettoriaLoadedVLamaRotante);
						
						ArmiDaPassare.Add(LamaRotante[0]);
						LamaRotante.RemoveAt(0);
					}
					Arma = ArmiDaPassare;
					break;
					//spada
				case 3:
					if(Spada.Count > 0)
					{
						// For armourWear 0 or 1 a sword fires only while more than two are free,
						// and with the pool of three that means none may be in flight. Example:
						// armourWear 1 with Spada.Count 2 adds nothing, while armourWear 2 fires
						// as long as any sword is free.
						if (armourWear > 1 || (armourWear <= 1 && Spada.Count > 2)){
							if (armourWear == (int)KandarArmor.Demon_Of_Flame)
								Spada[0].StartUp(kandarPos , armourWear, facing, isDucking, verticalShotDirection, VerticalShotDir, hasGiroscopio, ref traiettoriaBombaFuoco, ref traiettoriaLoadedD);
							else
								Spada[0].StartUp(kandarPos , armourWear, facing, isDucking, verticalShotDirection, VerticalShotDir, hasGiroscopio, ref traiettoriaLoadedH, ref traiettoriaLoadedD);
							
                            ArmiDaPassare.Add(Spada[0]);
							Spada.RemoveAt(0);
						}
					}
					Arma = ArmiDaPassare;
					break;
				
					//fuoco delle spade trails from the two esploso spade weapon
				case 36:
					// The break at i == 0 ends the loop after its first pass. Each call therefore
					// hands out exactly the first free piece, or nothing when the pool is empty.
					for (int i = 0; i < FuocoSpadaEsploso.Count; i++){
						FuocoSpadaEsploso[i].StartUp(kandarPos, armourWear, facing, isDucking, verticalShotDirection, VerticalShotDir, hasGiroscopio, ref traiettoriaLoadedHMartello, ref traiettoriaLoadedVMartello);
	   					ArmiDaPassare.Add(FuocoSpadaEsploso[i]);
						FuocoSpadaEsploso.RemoveAt(i);
						if(i == 0){
							break;
						}
	   				}
				    Arma = ArmiDaPassare;
					break;
				
					//tsunami di sangue
				case 20:
					// The wave fires only with all five pieces free. It hands them all out
					// together and empties the pool, so it is available again only once Update has
					// returned all five.
					if(TsunamiDiSangue.Count == 5)
					{
						// Starts 600 units on the side opposite the facing: facing -1 gives X +
						// 600, any other value X - 600. Example: kandarPos (1000, 300) with facing
						// 1 gives the start point (400, 550).
						float offSetX;
						if (facing == -1) 
							offSetX = kandarPos.X + 600;
						else
							 offSetX = kandarPos.X - 600;
						
						Vector2 position = new Vector2(offSetX, 0);
						position.Y = kandarPos.Y + 250;
						for(int i = 0; i < 5; i++)
						{
							// Indexes 0 to 4 refer to the pieces just added only when
							// ArmiDaPassare was empty on entry, as after deleteTemp cleared it.
							// The other multi-piece cases below rely on the same condition.
							ArmiDaPassare.Add(TsunamiDiSangue[i]);
							
							ArmiDaPassare[i] = TsunamiDiSangue[i];
							ArmiDaPassare[i].TraiettoriaD = Vector2.Zero;
							ArmiDaPassare[i].TraiettoriaH = Vector2.Zero;
							ArmiDaPassare[i].sprite.FrameIndex = 0;
							
							
							ArmiDaPassare[i].offsetStartPosStandLeftX = 65;
							ArmiDaPassare[i].offsetStartPosStandLeftY = 40;
							ArmiDaPassare[i].offsetStartPosDuckLeftX = 65;
							ArmiDaPassare[i].offsetStartPosDuckLeftY = 80;
							ArmiDaPassare[i].offsetStartPosStandRightX = 65;
							ArmiDaPassare[i].offsetStartPosStandRightY = 40;
							ArmiDaPassare[i].offsetStartPosDuckRightX = 65;
							ArmiDaPassare[i].offsetStartPosDuckRightY = 80;
							ArmiDaPassare[i].StartUp(position);
							
							ArmiDaPassare[i].name = 20;
						}
						
						for(int i = 0; i < 4; i++){
							// Pieces 0 to 3 draw the body animation and piece 4 the head; both
							// animations are read from the first pooled object.
							ArmiDaPassare[i].bulletAnimation = TsunamiDiSangue[0].tsunamiCorpoAnimation;
							ArmiDaPassare[i].firstHitFrame = 0;
							
						}
						ArmiDaPassare[4].bulletAnimation = TsunamiDiSangue[0].tsunamiTestaAnimation;
						ArmiDaPassare[4].firstHitFrame = 0;
						ArmiDaPassare[0].idleBeforeStart = 2;
						//the following line is used to postpone the start of the tsunami effect
						//from the extreme right of screen
						ArmiDaPassare[0].position.X -= facing * 450;
						// Each body piece is pushed further back against the facing, by cumulative
						// shifts of 450, 950, 1350 and 1800, leaving gaps of 450, 500, 400 and
						// 450. The head keeps the start point. With facing 1, piece 3 lands 1800
						// to the left of the head.
						ArmiDaPassare[1].idleBeforeStart = 2;
						ArmiDaPassare[1].position.X -= facing * (450 + 500);
						ArmiDaPassare[2].idleBeforeStart = 2;
						ArmiDaPassare[2].position.X -= facing * (450 + 500 + 400);
						ArmiDaPassare[3].idleBeforeStart = 2;
						ArmiDaPassare[3].position.X -= facing * (450 + 500 + 400 + 450);
						
						for(int i = 0; i < 5; i++)
						{
							// The tsunami path is loaded first, and TraiettoriaH is then
							// overwritten with (2000, 0), so the horizontal value set here is the
							// one that remains.
							ArmiDaPassare[i].loadTraiettoria(ref traiettoriaTsunami, facing);
							ArmiDaPassare[i].TraiettoriaH.X = 2000;
							ArmiDaPassare[i].TraiettoriaH.Y = 0;	
						}
						
						
						
						// Clears the pool because every piece is now in play; Update refills it
						// one piece at a time as they finish.
						TsunamiDiSangue.Clear();
						
					}
					Arma = ArmiDaPassare;
					break;
				
				
					//magiainsetti
				case 21:
					// Same scheme as the wave: all five pieces must be free. The swarm starts 200
					// units on the side opposite the facing and 700 above kandarPos, and each
					// piece gets speed 25.
					if(SciameInsetti.Count == 5)
					{
						float offSetX;
						if (facing == -1) 
							offSetX = kandarPos.X + 200;
						else
							 offSetX = kandarPos.X - 200;
						
						Vector2 position = new Vector2(offSetX, 0);
						position.Y = kandarPos.Y - 700;
						for(int i = 0; i < 5; i++)
						{
							ArmiDaPassare.Add(SciameInsetti[i]);
							
							ArmiDaPassare[i] = SciameInsetti[i];
							SciameInsetti[i].StartUp(position);
							ArmiDaPassare[i].TraiettoriaD = Vector2.Zero;
							ArmiDaPassare[i].TraiettoriaH = Vector2.Zero;
							ArmiDaPassare[i].sprite.FrameIndex = 0;
							
							
							ArmiDaPassare[i].offsetStartPosStandLeftX = 65;
							ArmiDaPassare[i].offsetStartPosStandLeftY = 40;
							ArmiDaPassare[i].offsetStartPosDuckLeftX = 65;
							ArmiDaPassare[i].offsetStartPosDuckLeftY = 80;
							ArmiDaPassare[i].offsetStartPosStandRightX = 65;
							ArmiDaPassare[i].offsetStartPosStandRightY = 40;
							ArmiDaPassare[i].offsetStartPosDuckRightX = 65;
							ArmiDaPassare[i].offsetStartPosDuckRightY = 80;
							ArmiDaPassare[i].StartUp(position);
							ArmiDaPassare[i].speed = 25;
							ArmiDaPassare[i].name = 21;
						}

						for(int i = 0; i < 4; i++){
							ArmiDaPassare[i].bulletAnimation = SciameInsetti[0].sciameBackAnimation;
							ArmiDaPassare[i].firstHitFrame = 0;
							
						}
						// All five pieces, the last one included, use the back animation, unlike
						// the wave's separate head.
						ArmiDaPassare[4].bulletAnimation = SciameInsetti[0].sciameBackAnimation;
						ArmiDaPassare[4].firstHitFrame = 0;
						ArmiDaPassare[0].idleBeforeStart = 2;
						//insetti si muove liscio dal centroperche traiettoria molto piu bassa
						ArmiDaPassare[0].position.X -= facing * 225 * ArmiDaPassare[0].scale;
						ArmiDaPassare[1].idleBeforeStart = 2;
						// Shifts grow 225, 475, 675 and 900, all scaled by piece 0's scale.
						// Example: scale 0.5 with facing -1 moves piece 3 by +450 on X.
						ArmiDaPassare[1].position.X -= facing * 475 * ArmiDaPassare[0].scale;
						ArmiDaPassare[2].idleBeforeStart = 2;
						ArmiDaPassare[2].position.X -= facing * 675 * ArmiDaPassare[0].scale;
						ArmiDaPassare[3].idleBeforeStart = 2;
						ArmiDaPassare[3].position.X -= facing * 900 * ArmiDaPassare[0].scale;
						
						for(int i = 0; i < 5; i++)
						{
							// timeToLive is reset before the path is loaded, and TraiettoriaH is
							// set to (2000, 0) after it, as in the wave.
							ArmiDaPassare[i].timeToLive = 0;
							ArmiDaPassare[i].loadTraiettoria(ref traiettoriaMagiaInsetti, facing);
							ArmiDaPassare[i].TraiettoriaH.X = 2000;
							ArmiDaPassare[i].TraiettoriaH.Y = 0;	
						}
						
						
						
						SciameInsetti.Clear();
						
					}
					Arma = ArmiDaPassare;
					break;
				
					//tentacoli magia
				case 23:
					
					// Needs all sixteen pieces free. All start at kandarPos + (70, 45) with no
					// delay; even indices are heads, and odd ones are bodies, delayed by 12.
					if(TentacoliMagici.Count == 16)
					{
						
						Vector2 position = new Vector2(kandarPos.X + 70, kandarPos.Y + 45);
						for(int i = 0; i < 16; i++)
						{
							ArmiDaPassare.Add(TentacoliMagici[i]);
							
							ArmiDaPassare[i] = TentacoliMagici[i];
							ArmiDaPassare[i].TraiettoriaD = Vector2.Zero;
							ArmiDaPassare[i].TraiettoriaH = Vector2.Zero;
							ArmiDaPassare[i].sprite.FrameIndex = 0;
							
							
							ArmiDaPassare[i].offsetStartPosStandLeftX = 65;
							ArmiDaPassare[i].offsetStartPosStandLeftY = 40;
							ArmiDaPassare[i].offsetStartPosDuckLeftX = 65;
							ArmiDaPassare[i].offsetStartPosDuckLeftY = 80;
							ArmiDaPassare[i].offsetStartPosStandRightX = 65;
							ArmiDaPassare[i].offsetStartPosStandRightY = 40;
							ArmiDaPassare[i].offsetStartPosDuckRightX = 65;
							ArmiDaPassare[i].offsetStartPosDuckRightY = 80;
							ArmiDaPassare[i].StartUp(position);
							ArmiDaPassare[i].name = 23;
							ArmiDaPassare[i].idleBeforeStart = 0;
							ArmiDaPassare[i].timeToLive = 0;
						}
						

						for(int i = 0; i < 16; i+=2){
							ArmiDaPassare[i].bulletAnimation = TentacoliMagici[0].tentacoloTestaAnimation;
							ArmiDaPassare[i].firstHitFrame = 0;
							
						}

						for(int i = 1; i < 16; i+=2){
							ArmiDaPassare[i].bulletAnimation = TentacoliMagici[0].tentacoloCorpoAnimation;
							ArmiDaPassare[i].firstHitFrame = 0;
							ArmiDaPassare[i].idleBeforeStart = 12;
						}

						//tentacoli that turn around kandarpiu vicino
						ArmiDaPassare[0].TraiettoriaH.X = 0;
						// Pieces pair up by direction. Each even head gets a full-length vector,
						// and the odd body after it the same direction at half length, e.g. (0,
						// -340) and (0, -170). The eight pairs cover the two axes both ways and
						// the four diagonals. Facing is passed as 1, so the pattern is never
						// mirrored.
						ArmiDaPassare[0].TraiettoriaH.Y = -340;
						ArmiDaPassare[1].TraiettoriaH.X = 0;
						ArmiDaPassare[1].TraiettoriaH.Y = -170;
						ArmiDaPassare[0].loadTraiettoria(ArmiDaPassare[0].TraiettoriaH, 1, 0);
						ArmiDaPassare[1].loadTraiettoria(ArmiDaPassare[1].TraiettoriaH, 1, 0);
						
						//verso il basso in diagonale
						ArmiDaPassare[2].TraiettoriaH.X = 280;
						ArmiDaPassare[2].TraiettoriaH.Y = -280;
						ArmiDaPassare[3].TraiettoriaH.X = 140;
						ArmiDaPassare[3].TraiettoriaH.Y = -140;
						ArmiDaPassare[2].loadTraiettoria(ArmiDaPassare[2].TraiettoriaH, 1, 0);
						ArmiDaPassare[3].loadTraiettoria(ArmiDaPassare[3].TraiettoriaH, 1, 0);
					
						ArmiDaPassare[4].TraiettoriaH.X = 360;
						ArmiDaPassare[4].TraiettoriaH.Y = 0;
						ArmiDaPassare[5].TraiettoriaH.X = 180;
						ArmiDaPassare[5].TraiettoriaH.Y = 0;
						ArmiDaPassare[4].loadTraiettoria(ArmiDaPassare[4].TraiettoriaH, 1, 0);
						ArmiDaPassare[5].loadTraiettoria(ArmiDaPassare[5].TraiettoriaH, 1, 0);

						ArmiDaPassare[6].TraiettoriaH.X = 280;
						ArmiDaPassare[6].TraiettoriaH.Y = 300;
						ArmiDaPassare[7].TraiettoriaH.X = 140;
						ArmiDaPassare[7].TraiettoriaH.Y = 150;
						ArmiDaPassare[6].loadTraiettoria(ArmiDaPassare[6].TraiettoriaH, 1, 0);
						ArmiDaPassare[7].loadTraiettoria(ArmiDaPassare[7].TraiettoriaH, 1, 0);

						ArmiDaPassare[8].TraiettoriaH.X = 0;
						ArmiDaPassare[8].TraiettoriaH.Y = 340;
						ArmiDaPassare[9].TraiettoriaH.X = 0;
						ArmiDaPassare[9].TraiettoriaH.Y = 170;
						ArmiDaPassare[8].loadTraiettoria(ArmiDaPassare[8].TraiettoriaH, 1, 0);
						ArmiDaPassare[9].loadTraiettoria(ArmiDaPassare[9].TraiettoriaH, 1, 0);
					
						ArmiDaPassare[10].TraiettoriaH.X = -280;
						ArmiDaPassare[10].TraiettoriaH.Y = 300;
						ArmiDaPassare[11].TraiettoriaH.X = -140;
						ArmiDaPassare[11].TraiettoriaH.Y = 150;
						ArmiDaPassare[10].loadTraiettoria(ArmiDaPassare[10].TraiettoriaH, 1, 0);
						ArmiDaPassare[11].loadTraiettoria(ArmiDaPassare[11].TraiettoriaH, 1, 0);


						ArmiDaPassare[12].TraiettoriaH.X = -360;
						ArmiDaPassare[12].TraiettoriaH.Y = 0;
						ArmiDaPassare[13].TraiettoriaH.X = -180;
						ArmiDaPassare[13].TraiettoriaH.Y = 0;
						ArmiDaPassare[12].loadTraiettoria(ArmiDaPassare[12].TraiettoriaH, 1, 0);
						ArmiDaPassare[13].loadTraiettoria(ArmiDaPassare[13].TraiettoriaH, 1, 0);

						ArmiDaPassare[14].TraiettoriaH.X = -280;
						ArmiDaPassare[14].TraiettoriaH.Y = -300;
						ArmiDaPassare[15].TraiettoriaH.X = -140;
						ArmiDaPassare[15].TraiettoriaH.Y = -150;
						ArmiDaPassare[14].loadTraiettoria(ArmiDaPassare[14].TraiettoriaH, 1, 0);
						ArmiDaPassare[15].loadTraiettoria(ArmiDaPassare[15].TraiettoriaH, 1, 0);
									
						// Every tentacle is now in play, so the pool is emptied until Update
						// returns them.
						TentacoliMagici.Clear();
						
					}
					Arma = ArmiDaPassare;
					break;
				
					//agonia spettrale
				case 24:
					// Single instance: it starts only while inactive and sets isActive itself, so
					// repeated calls add nothing until the effect turns itself off. Update's
					// branch for code 24 then only sets the flag again.
					if(PiagheMagicSpirit.isActive == false)
					{
						PiagheMagicSpirit.StartUp(kandarPos, armourWear, facing, isDucking, verticalShotDirection, VerticalShotDir, hasGiroscopio, ref traiettoriaSpettro, ref traiettoriaLoadedD);
						PiagheMagicSpirit.loadTraiettoria(ref traiettoriaSpettro, facing);
						ArmiDaPassare.Add(PiagheMagicSpirit);
						PiagheMagicSpirit.isActive = true;
					}
					Arma = ArmiDaPassare;
					break;
					//drago fuoco
				case 30:
					// Eighteen segments all start at kandarPos + (65, 40), taken from the
					// stand-right offsets whatever the facing, and follow the same fire-dragon
					// path. Only their start delays and animations differ.
					if(DragoFuoco.Count == 18)
					{
						for(int i = 0; i < 18; i++)
						{
							ArmiDaPassare.Add(DragoFuoco[i]);
							
							ArmiDaPassare[i] = DragoFuoco[i];
							ArmiDaPassare[i].TraiettoriaD = Vector2.Zero;
							ArmiDaPassare[i].TraiettoriaH = Vector2.Zero;
							ArmiDaPassare[i].sprite.FrameIndex = 0;
							
							
							ArmiDaPassare[i].offsetStartPosStandLeftX = 65;
							ArmiDaPassare[i].offsetStartPosStandLeftY = 40;
							ArmiDaPassare[i].offsetStartPosDuckLeftX = 65;
							ArmiDaPassare[i].offsetStartPosDuckLeftY = 80;
							ArmiDaPassare[i].offsetStartPosStandRightX = 65;
							ArmiDaPassare[i].offsetStartPosStandRightY = 40;
							ArmiDaPassare[i].offsetStartPosDuckRightX = 65;
							ArmiDaPassare[i].offsetStartPosDuckRightY = 80;
							ArmiDaPassare[i].position.X = kandarPos.X + ArmiDaPassare[i].offsetStartPosStandRightX;
							ArmiDaPassare[i].position.Y = kandarPos.Y + ArmiDaPassare[i].offsetStartPosStandRightY;
							ArmiDaPassare[i].StartUp(ArmiDaPassare[i].Position);
							
							ArmiDaPassare[i].name = 30;
						}
						
						
						// Segment 0 is the tail and starts last, after a delay of 52; segment 17
						// is the head and starts after 1.
						ArmiDaPassare[0].bulletAnimation = DragoFuoco[0].dragoCodaAnimation;
						ArmiDaPassare[0].idleBeforeStart = 52;
						ArmiDaPassare[0].firstHitFrame = 0;
						
						for(int i = 1; i < 17; i++){
							ArmiDaPassare[i].bulletAnimation = DragoFuoco[i].dragoCorpoAnimation;
							ArmiDaPassare[i].firstHitFrame = 0;
							
						}
						// Body delays fall by 3 per index, idleBeforeStart = 52 - 3 * i for i from
						// 1 to 16; segment 10, for example, waits 22. Each segment thus enters the
						// path 3 steps behind the one after it, forming a chain led by the head.
						ArmiDaPassare[1].idleBeforeStart = 49;
						ArmiDaPassare[2].idleBeforeStart = 46;
						ArmiDaPassare[3].idleBeforeStart = 43;
						ArmiDaPassare[4].idleBeforeStart = 40;
						ArmiDaPassare[5].idleBeforeStart = 37;
						ArmiDaPassare[6].idleBeforeStart = 34;
						ArmiDaPassare[7].idleBeforeStart = 31;
						ArmiDaPassare[8].idleBeforeStart = 28;
						ArmiDaPassare[9].idleBeforeStart = 25;
						ArmiDaPassare[10].idleBeforeStart = 22;
						ArmiDaPassare[11].idleBeforeStart = 19;
						ArmiDaPassare[12].idleBeforeStart = 16;
						ArmiDaPassare[13].idleBeforeStart = 13;
						ArmiDaPassare[14].idleBeforeStart = 10;
						ArmiDaPassare[15].idleBeforeStart = 7;
						ArmiDaPassare[16].idleBeforeStart = 4;
						ArmiDaPassare[17].bulletAnimation = DragoFuoco[17].dragoTestaAnimation;
						ArmiDaPassare[17].idleBeforeStart = 1;

						// Facing is passed here, so every segment of the dragon follows the path
						// with the player's facing.
						for(int i = 0; i < 18; i++)
							ArmiDaPassare[i].loadTraiettoria(ref traiettoriaDragoFuoco, facing);
						
						
						
						DragoFuoco.Clear();
					}
					Arma = ArmiDaPassare;
					break;
					//DemoneFuocoMagia
				case 33:
					// Started with -1 for both vertical shot directions instead of the caller's
					// values.
					if(DemoneFuocoMagia.isActive == false)
					{
	                    DemoneFuocoMagia.StartUp(kandarPos, armourWear, facing, isDucking, -1, -1, hasGiroscopio,  ref traiettoriaLoadedH, ref traiettoriaLoadedD);
						DemoneFuocoMagia.sprite.FrameIndex = 0;
						DemoneFuocoMagia.isActive = true;
						ArmiDaPassare.Add(DemoneFuocoMagia);
					}
					Arma = ArmiDaPassare;
					break;
					//BarrieraFuoco
				case 35:
					if(BarrieraFuoco.isActive == false)
					{
	                    // Zero for both vertical directions. The column path is passed to StartUp
	                    // and then loaded again with the player's facing.
	                    BarrieraFuoco.StartUp(kandarPos, armourWear, facing, isDucking, 0, 0, hasGiroscopio, ref traiettoriaColonnaFuoco, ref traiettoriaLoadedD);
						BarrieraFuoco.loadTraiettoria(ref traiettoriaColonnaFuoco, facing);
						BarrieraFuoco.sprite.FrameIndex = 0;
						BarrieraFuoco.isActive = true;
						ArmiDaPassare.Add(BarrieraFuoco);
					}
					Arma = ArmiDaPassare;
					break;
					//colonnaFuoco
				case 32:
					// Both columns must be free. Column 0 sits at kandarPos.X + 155 and column 1
					// at kandarPos.X - 65, both 20 below kandarPos.Y. Their positions use the
					// stand-right offsets whatever the facing.
					if(ColonnaFuoco.Count == 2)
					{
						for(int i = 0; i < 2; i++)
						{
							ArmiDaPassare.Add(ColonnaFuoco[i]);
							
							ArmiDaPassare[i] = ColonnaFuoco[i];
							ArmiDaPassare[i].TraiettoriaD = Vector2.Zero;
							ArmiDaPassare[i].TraiettoriaH = Vector2.Zero;
							ArmiDaPassare[i].sprite.FrameIndex = 0;
							ArmiDaPassare[i].name = 32;
						}
						
						
						ArmiDaPassare[0].offsetStartPosStandLeftX = 155;
						ArmiDaPassare[0].offsetStartPosStandLeftY = 20;
						ArmiDaPassare[0].offsetStartPosDuckLeftX = 155;
						ArmiDaPassare[0].offsetStartPosDuckLeftY = 20;
						ArmiDaPassare[0].offsetStartPosStandRightX = 155;
						ArmiDaPassare[0].offsetStartPosStandRightY = 20;
						ArmiDaPassare[0].offsetStartPosDuckRightX = 155;
                        ArmiDaPassare[0].offsetStartPosDuckRightY = 20;
                        ArmiDaPassare[0].position.X = kandarPos.X + ArmiDaPassare[0].offsetStartPosStandRightX;
						ArmiDaPassare[0].position.Y = kandarPos.Y + ArmiDaPassare[0].offsetStartPosStandRightY;
						ArmiDaPassare[0].StartUp(ArmiDaPassare[0].position);
						ArmiDaPassare[0].bulletAnimation = ColonnaFuoco[0].bulletAnimation;
						ArmiDaPassare[0].firstHitFrame = 0;
						//non voglio chiamare il  ground detection su nessun pezzo della colonna
						ArmiDaPassare[0].margintToKeepGroundUp = ArmiDaPassare[0].margintToKeepGroundDown = 50;
						// here we want kandar's left foot to be able to be over the through
						// imposta margini piu grandi per permettere a kandar di stare sulla piattaforma
						ArmiDaPassare[0].marginToKeepLeftFootFollowGroundUp = ArmiDaPassare[0].marginToKeepLeftFootFollowGroundDown = 150;
						// Column 1 copies these ground margins of 50 and foot margins of 150 from
						// column 0 below, so a change here applies to both.
						ArmiDaPassare[0].distanceToKeepOverGround = 50;
						///////////////////////////////////////////////////////////////


						ArmiDaPassare[1].offsetStartPosStandLeftX = -65;
						ArmiDaPassare[1].offsetStartPosStandLeftY = 20;
						ArmiDaPassare[1].offsetStartPosDuckLeftX = -65;
						ArmiDaPassare[1].offsetStartPosDuckLeftY = 20;
						ArmiDaPassare[1].offsetStartPosStandRightX = -65;
						ArmiDaPassare[1].offsetStartPosStandRightY = 20;
						ArmiDaPassare[1].offsetStartPosDuckRightX = -65;
                        ArmiDaPassare[1].offsetStartPosDuckRightY = 20;
                        ArmiDaPassare[1].position.X = kandarPos.X + ArmiDaPassare[1].offsetStartPosStandRightX;
						ArmiDaPassare[1].position.Y = kandarPos.Y + ArmiDaPassare[1].offsetStartPosStandRightY;
						ArmiDaPassare[1].StartUp(ArmiDaPassare[1].position);
						ArmiDaPassare[1].bulletAnimation = ColonnaFuoco[1].bulletAnimation;
						ArmiDaPassare[1].firstHitFrame = 0;
						
						// Only column 1 gets a bottom margin of 128.
						ArmiDaPassare[1].marginBottom = 128;
						ArmiDaPassare[1].margintToKeepGroundUp = ArmiDaPassare[0].margintToKeepGroundUp;
						ArmiDaPassare[1].margintToKeepGroundDown = ArmiDaPassare[0].margintToKeepGroundDown;
						ArmiDaPassare[1].marginToKeepLeftFootFollowGroundUp = ArmiDaPassare[0].marginToKeepLeftFootFollowGroundUp;
						ArmiDaPassare[1].marginToKeepLeftFootFollowGroundDown = ArmiDaPassare[0].marginToKeepLeftFootFollowGroundDown;
						ArmiDaPassare[1].distanceToKeepOverGround = 50;
						///////////////////////////////////////////////////////////////
						
						ArmiDaPassare[0].isBackDrawToKandar = true;
						// Column 0 draws behind the player and runs the column path with facing 1,
						// while column 1 draws in front with facing -1. The player's facing has no
						// effect on either.
						ArmiDaPassare[0].loadTraiettoria(ref traiettoriaColonnaFuoco, 1);
						ArmiDaPassare[1].isBackDrawToKandar = false;
						ArmiDaPassare[1].loadTraiettoria(ref traiettoriaColonnaFuoco, -1);	
						
						
						ColonnaFuoco.Clear();
					}
					Arma = ArmiDaPassare;
					break;
					//pioggia meteore
				case 31:
					// All sixteen meteors must be free. Each is first started like a normal shot,
					// then moved by StartUp(v) to a random point above the player.
					if(TempestaDiFuoco.Count == 16)
					{
						for(int i = 0; i < 16; i++)
						{
							ArmiDaPassare.Add(TempestaDiFuoco[i]);
							
							ArmiDaPassare[i] = TempestaDiFuoco[i];
							ArmiDaPassare[i].TraiettoriaD = Vector2.Zero;
							ArmiDaPassare[i].TraiettoriaH = Vector2.Zero;
							ArmiDaPassare[i].sprite.FrameIndex = 0;
							
							ArmiDaPassare[i].StartUp(kandarPos, armourWear, facing, isDucking, verticalShotDirection, VerticalShotDir, hasGiroscopio, ref traiettoriaLoadedHMazzafrusto, ref traiettoriaLoadedD);
							
							int x;
							// Random.Next excludes its upper bound. Facing -1 picks X in [X - 400,
							// X + 1200) and any other facing picks [X - 1200, X + 400). Example:
							// kandarPos (2000, 600) with facing 1 gives X in [800, 2400) and Y in
							// [-200, 200).
							if (facing == -1) 
								x = n.Next((int)kandarPos.X - 400, (int)kandarPos.X + 1200);
							else
								 x = n.Next((int)kandarPos.X - 1200, (int)kandarPos.X + 400);
							
							
							
							// The -64 is replaced by the random Y on the next line.
							Vector2 v = new Vector2((float)x, -64);
							v.Y = n.Next((int)kandarPos.Y - 800, (int)kandarPos.Y - 400);
							ArmiDaPassare[i].StartUp(v);
							
							// A random delay of 0 to 29 and a random speed of 20 to 39 spread the
							// meteors out in time and pace.
							ArmiDaPassare[i].idleBeforeStart = n.Next(0, 30);
							ArmiDaPassare[i].speed = n.Next(20, 40);
							
							// Each meteor's path vector is (1000, 1000), loaded with the player's
							// facing and VerticalShotDir.
							ArmiDaPassare[i].TraiettoriaH.X = 1000;
							ArmiDaPassare[i].TraiettoriaH.Y = 1000;
							ArmiDaPassare[i].loadTraiettoria(ArmiDaPassare[i].TraiettoriaH, facing, VerticalShotDir);
						}

						
						
						TempestaDiFuoco.Clear();
					}
					Arma = ArmiDaPassare;
					break;
					
				// Unknown codes add nothing and return the list as it stands, including any
				// entries kept from earlier calls.
				default:
					Arma = ArmiDaPassare;
					break;	
			}
		}
	
	}
}
