using System;
using UnityEngine;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Runtime.Loader;



/// <summary>
/// A lazy singleton owning a separate load context (net10 has a single AppDomain; a collectible
/// AssemblyLoadContext stands for the second domain). Unload drops both the context and the
/// instance, so the next Instance access builds a fresh one.
/// </summary>
class AssemblyLoader
{

    private AssemblyLoadContext appDomain;
    private RemoteLoader remoteLoader;  //加载程序集的类，后面说明
   
    private Assembly assembly;
    public AssemblyLoader()
    {
        //当前线程所在的应用程序域
        string appBaseName = Thread.GetDomain().FriendlyName;
        Debug.Log(appBaseName);
        string assemblyName = System.Reflection.Assembly.GetExecutingAssembly().FullName;
        Debug.Log(assemblyName);

        //创建应用程序域
        // A load context takes no AppDomainSetup (base folder, private bin path, binding and
        // download rules); LoadAssembly loads into it.
        appDomain = new AssemblyLoadContext("AD #2", true);
       
    }


    static AssemblyLoader instance = null;
    public static AssemblyLoader Instance
    {
        get {
            if(instance == null)
                instance = new AssemblyLoader();
            return instance;
        }
    }

    public Assembly LoadAssembly(byte[] bytes)
    {//加载程序集
        // The returned assembly is also kept in the field, and each call replaces it.
        assembly = appDomain.LoadFromStream(new MemoryStream(bytes));
        return assembly;
    }

    public void Unload()
    {//卸载应用程序域
        // Call at most once per instance, since appDomain is null afterwards.
        appDomain.Unload();
        appDomain = null;
        instance = null;
    }
}




//  这个类是关键，用于访问要加载的程序集.
public class RemoteLoader : MarshalByRefObject   //继承自MarshalByRefObject跨应用应用程序域访问对象
{
    public Assembly assembly;
    public void LoadAssembly(byte[] bytes)
    {
        // ReflectionOnlyLoad allows inspecting types but not running their code. FullName needs
        // LoadAssembly to have run first.
        assembly = System.Reflection.Assembly.ReflectionOnlyLoad(bytes);   //指定加载程序集 ReflectionOnlyLoad：只进行反射。
    }

    public string FullName
    {
        get { return assembly.FullName; }
    }
}
