/*
 * Loads the word codes from WordCode.xml in the program's folder once, the first time the class is
 * used, into one model per Group element holding its Word elements' control name, language code
 * and text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using AutoScale.Model.XML;

namespace OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass
{
    /// <summary>
    /// The word codes shipped with the library (WordCode.xml beside the program).
    /// </summary>
    public static class LoadDeviceXml
    {
        /// <summary>
        /// A missing attribute reads as null through the string cast, and a Group with no Word
        /// elements gets an empty list.
        /// </summary>
        public static List<WordCodeGroupModel> listWordCodeGroupModels = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WordCode.xml")).Root.Elements("Group")
            .Select(group => new WordCodeGroupModel
            {
                GroupName = (string)group.Attribute("Name"),
                ListWordCodeModels = group.Elements("Word").Select(word => new WordCodeModel
                {
                    ControlName = (string)word.Attribute("ControlName"),
                    LanguageCode = (string)word.Attribute("LanguageCode"),
                    LanguageText = (string)word.Attribute("LanguageText"),
                }).ToList(),
            }).ToList();
    }
}
