/*
 * Shows the current main gun as a text label plus a combination of child icons and, for certain
 * powerups, plays a spoken clip in English or Japanese. Awake caches the AudioSource and finds the
 * five icon children by name. ChangeDisplay then hides every icon, lights the set that matches the
 * gun type and picks a voice clip from the powerup type and the saved language. Awake must run
 * before ChangeDisplay, because the icon fields are filled only there.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainGunPowerupDisplay : MonoBehaviour
{
    public Text labelText;

    //audio
    public AudioClip spreadClip;
    public AudioClip mGunClip;
    public AudioClip beamClip;
    public AudioClip twinClip;
    public AudioClip burstClip;
    public AudioClip spreadClipJP;
    public AudioClip mGunClipJP;
    public AudioClip beamClipJP;
    public AudioClip twinClipJP;
    public AudioClip burstClipJP;
    //icons
    GameObject spreadIcon;
    GameObject machineGunIcon;
    GameObject beamIcon;
    GameObject twinIcon;
    GameObject burstIcon;

    AudioSource source;

    private void Awake()
    {
        // Needs an AudioSource on the same GameObject for the voice playback in ChangeDisplay.
        source = GetComponent<AudioSource>();

        // Only direct children are scanned. Each child goes to the first substring it matches in
        // this order, and a later child with the same substring replaces an earlier one. The
        // spread icon is the child whose name contains Wave.
        foreach (Transform t in transform)
        {
            if (t.name.Contains("Wave")) spreadIcon = t.gameObject;
            else if (t.name.Contains("MGun")) machineGunIcon = t.gameObject;
            else if (t.name.Contains("Beam")) beamIcon = t.gameObject;
            else if (t.name.Contains("Twin")) twinIcon = t.gameObject;
            else if (t.name.Contains("Burst")) burstIcon = t.gameObject;
        }
    }

    public void ChangeDisplay(MainGunType gunType, PowerUpType playedAudio)
    {
        // Every icon is hidden first, so each case below only has to turn on the icons its gun
        // uses.
        spreadIcon.SetActive(false);
        machineGunIcon.SetActive(false);
        beamIcon.SetActive(false);
        twinIcon.SetActive(false);
        burstIcon.SetActive(false);

        // Combined guns light several icons: TwinCluster shows spread, twin and burst, while
        // Blaster shows machine gun and beam. Cannon lights none, and a gun type with no case
        // leaves every icon hidden and the label unchanged.
        switch (gunType)
        {
            case MainGunType.Arcbeam:
                labelText.text = "ARCBEAM";
                spreadIcon.SetActive(true);
                beamIcon.SetActive(true);
                break;

            case MainGunType.Beam:
                labelText.text = "BEAM";
                beamIcon.SetActive(true);
                break;

            case MainGunType.Burster:
                labelText.text = "BURST SHOT";
                burstIcon.SetActive(true);
                break;

            case MainGunType.Cannon:
                labelText.text = "CANNON";
                break;

            case MainGunType.Cluster:
                labelText.text = "CLUSTER BOMB";
                spreadIcon.SetActive(true);
                burstIcon.SetActive(true);
                break;

            case MainGunType.Spread:
                labelText.text = "WAVE CANNON";
                spreadIcon.SetActive(true);
                break;

            case MainGunType.Twin:
                labelText.text = "TWIN CANNON";
                twinIcon.SetActive(true);
                break;

            case MainGunType.TwinArcbeam:
                labelText.text = "TWIN ARCBEAM";
                spreadIcon.SetActive(true);
                beamIcon.SetActive(true);
                twinIcon.SetActive(true);
                break;

            case MainGunType.TwinBeam:
                labelText.text = "TWIN BEAM";
                beamIcon.SetActive(true);
                twinIcon.SetActive(true);
                break;

            case MainGunType.TwinBurster:
                labelText.text = "TWIN BURST";
                twinIcon.SetActive(true);
                burstIcon.SetActive(true);
                break;

            case MainGunType.TwinCluster:
                labelText.text = "TWIN CLUSTER";
                spreadIcon.SetActive(true);
                twinIcon.SetActive(true);
                burstIcon.SetActive(true);
                break;

            case MainGunType.TwinSpread:
                labelText.text = "TWIN SPREAD";
                spreadIcon.SetActive(true);
                twinIcon.SetActive(true);
                break;

            case MainGunType.MachineGun:
                labelText.text = "MACHINE GUN";
                machineGunIcon.SetActive(true);
                break;

            case MainGunType.TwinMachineGun:
                labelText.text = "TWIN M GUN";
                machineGunIcon.SetActive(true);
                twinIcon.SetActive(true);
                break;

            case MainGunType.Blaster:
                labelText.text = "BLASTER";
                machineGunIcon.SetActive(true);
                beamIcon.SetActive(true);
                break;

            case MainGunType.TwinBlaster:
                labelText.text = "TWIN BLASTER";
                machineGunIcon.SetActive(true);
                beamIcon.SetActive(true);
                twinIcon.SetActive(true);
                break;

            case MainGunType.Thumper:
                labelText.text = "THUMPER";
                machineGunIcon.SetActive(true);
                burstIcon.SetActive(true);
                break;

            case MainGunType.TwinThumper:
                labelText.text = "TWIN THUMPER";
                machineGunIcon.SetActive(true);
                burstIcon.SetActive(true);
                twinIcon.SetActive(true);
                break;
        }

        // Only these five powerup types play a voice clip, and any other value stays silent. The
        // clip depends on the saved language: English and Japanese each have their own field, and
        // for any other language the source plays whatever clip it already holds.
        if (playedAudio == PowerUpType.MSpread)
        {
            if (DataManager.saveData.language == (int)LanguageId.English) source.clip = spreadClip;
            else if (DataManager.saveData.language == (int)LanguageId.Japanese) source.clip = spreadClipJP;
            source.Play();
        }
        else if (playedAudio == PowerUpType.MachineGun)
        {
            if (DataManager.saveData.language == (int)LanguageId.English) source.clip = mGunClip;
            else if (DataManager.saveData.language == (int)LanguageId.Japanese) source.clip = mGunClipJP;
            source.Play();
        }
        else if (playedAudio == PowerUpType.MLaser)
        {
            if (DataManager.saveData.language == (int)LanguageId.English) source.clip = beamClip;
            else if (DataManager.saveData.language == (int)LanguageId.Japanese) source.clip = beamClipJP;
            source.Play();
        }
        else if (playedAudio == PowerUpType.Twin)
        {
            if (DataManager.saveData.language == (int)LanguageId.English) source.clip = twinClip;
            else if (DataManager.saveData.language == (int)LanguageId.Japanese) source.clip = twinClipJP;
            source.Play();
        }
        else if (playedAudio == PowerUpType.Burster)
        {
            if (DataManager.saveData.language == (int)LanguageId.English) source.clip = burstClip;
            else if (DataManager.saveData.language == (int)LanguageId.Japanese) source.clip = burstClipJP;
            source.Play();
        }
    }
}
