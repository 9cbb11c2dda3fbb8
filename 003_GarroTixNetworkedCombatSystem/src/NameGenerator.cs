/*
 * Loads per-country lists of surnames and of male and female given names from XML resources, then
 * builds random full names from them. Initialize must run first, because it fills the two
 * dictionaries keyed by country code that the random pickers index directly.
 * GetRandomNameByCountryCodeAndGender joins a random given name and a random surname with a space,
 * and draws again until the result is not in the caller's used-name list.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;
using GarroTix.Core;

namespace GarroTix.NetworkedCombatSystem{
  /// <summary>
  /// Name generator.
  /// </summary>
  public class NameGenerator {

    // Countrycode, (male/female),list of firstname
    private Dictionary<string,Dictionary<Gender,List<string>>> givenNames = new Dictionary<string, Dictionary<Gender,List<string>>>();

    // Countrycode,list of surname
    private Dictionary<string,List<string>> surNames = new Dictionary<string, List<string>>();

    public NameGenerator(){
      
    }
    
    /// <summary>
    /// Import language names from a xml file prefix, using country codes
    /// </summary>
    public void Initialize(string fileprefix,Dictionary<string,string> countries){

      // Only the keys of countries are used and the values are ignored. Each key is appended to
      // the base path and prefix to form the resource path; for example, prefix Names_ with key en
      // loads Names_en.
      foreach(string countryCode in countries.Keys){

        XmlDocument doc=Storage.LoadXmlResource(Configuration.RESOURCE_BASE_PATH+fileprefix+countryCode);
        // A missing resource ends the whole loop, so countries after it stay unloaded while those
        // before it are kept.
        if (doc==null){
          Debug.LogError("NameGenerator: Cannot load name data xml");
          return;
        }
        
        XmlNodeList surNamesL=doc.DocumentElement.SelectNodes("//SurNames/N");
        Logging.Log(LogLevel.INFO,"NameGenerator: Found surnames for "+countryCode+" count:"+surNamesL.Count);

        var surList=new List<string>();
        foreach (XmlNode node in surNamesL) {
          string sn=node.InnerText;
          surList.Add(sn);
        }
        // Dictionary.Add throws on a country code that is already present, so one instance cannot
        // load the same code twice.
        surNames.Add(countryCode,surList);

        var malenames=new List<string>();
        var femalenames=new List<string>();
        var dictofgivenames=new Dictionary<Gender, System.Collections.Generic.List<string>>();
        dictofgivenames.Add(Gender.Male,malenames);
        dictofgivenames.Add(Gender.Female,femalenames);
        // The lists are registered before they are filled, and the later Add calls still show
        // through the dictionary because it holds these same list objects.
        givenNames.Add(countryCode,dictofgivenames);

        XmlNodeList maleGivenNames=doc.DocumentElement.SelectNodes("//Male/N");
        Logging.Log(LogLevel.INFO,"NameGenerator: Found male given name for "+countryCode+" count:"+maleGivenNames.Count);

        foreach (XmlNode node in maleGivenNames) {
          string mgn=node.InnerText;
          malenames.Add(mgn);
        }
                
        XmlNodeList femaleGivenNames=doc.DocumentElement.SelectNodes("//Female/N");
        Logging.Log(LogLevel.INFO,"NameGenerator: Found female given name for "+countryCode+" count:"+femaleGivenNames.Count);
        foreach (XmlNode node in femaleGivenNames) {
          string fgn=node.InnerText;
          femalenames.Add(fgn);
        }
        
      }
      
    }

    public string GetRandomNameByCountryCodeAndGender(string countryCode,Gender gender, List<string> usedNames){
      string randomName="";
      bool ok=false;
      while (!ok){
        randomName=GetRandomFirstName(countryCode,gender)+" "+GetRandomSurName(countryCode);
        // usedNames is only read here, never updated, so the caller must record the returned name
        // itself to avoid repeats.
        if (!usedNames.Contains(randomName)){
          ok=true;
        }
      }
      return randomName;
    }

    private string GetRandomFirstName(string countryCode,Gender gender){
      int i=Combat.Random.Next(givenNames[countryCode][gender].Count);
      return givenNames[countryCode][gender][i];
    }

    private string GetRandomSurName(string countryCode){
      int i=Combat.Random.Next(surNames[countryCode].Count);
      return surNames[countryCode][i];
    }

   
    
  }
}
