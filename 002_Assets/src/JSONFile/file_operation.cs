/*
 * Static helpers read, create and write files on disk, logging through Unity's Debug.Log instead
 * of throwing when a file is missing or already present. Reads return the whole file decoded as
 * UTF-8. The string CreateFile overloads end in the byte-array one, which makes the directory,
 * deletes any existing target, writes a .tmp sibling and renames it into place. WriteFile instead
 * joins path and name by plain concatenation and either creates or truncates the target.
 */
using UnityEngine;
using System.IO;
using System.Text;

public class FileOperation
{

    //读取文件信息
    public static string ReadFile(string fileName)
    {
        if (IsExist(fileName))
        {
            //读取文件
            FileStream files = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            // The buffer is sized from the stream length, so it holds the whole file.
            byte[] by = new byte[files.Length];
            files.Read(by, 0, by.Length);
            files.Close();
            string Json = Encoding.UTF8.GetString(by);
            return Json;
        }
        else
        {
            Debug.Log(" The file " + fileName + " don't exist! ");
            // Callers get null, not an empty string, when the file is absent.
            return null;
        }
    }

    //创建文件
    public static void CreateFile(string fileName)
    {
        if (false == IsExist(fileName))
        {
            //创建文件
            FileStream files = File.Create(fileName);
            files.Close();
        }
        else
        {
            Debug.Log(" The file " + fileName + " is exist! ");
        }
    }
    public static void CreateFile(string fileName, string content) 
    {
        // Splits a full path into directory and name so the content lands at that same path
        // through the byte-array overload.
        CreateFile(Path.GetDirectoryName(fileName), Path.GetFileName(fileName), content);
    } 

    public static void CreateFile(string filePath, string fileName, string content)
    {
        CreateFile(filePath, fileName, Encoding.UTF8.GetBytes(content));
    }

    /// <summary>
    /// 创建文件
    /// </summary>
    /// <param name="dirPath">目录</param>
    /// <param name="fileName">文件名</param>
    /// <param name="content">文件内容</param>
    public static void CreateFile(string dirPath, string fileName, byte[] content)
    {
        //创建目录
        if (!Directory.Exists(dirPath))
        {
            Directory.CreateDirectory(dirPath);
        }
        //判断文件是否存在
        if (File.Exists(Path.Combine(dirPath, fileName)))
            File.Delete(Path.Combine(dirPath, fileName));
        string strTmp = Path.Combine(dirPath, fileName + ".tmp");
        FileStream stream = File.Open(strTmp, FileMode.Create, FileAccess.Write,FileShare.None); 

        stream.Write(content, 0, content.Length); 

        stream.Flush();
        stream.Close(); 
        File.Move(strTmp, Path.Combine(dirPath, fileName)); 

    }

    //写入文件   
    public static void WriteFile(string filePath, string fileName, byte[] by)
    {
        if (!Directory.Exists(filePath))
        {
            Directory.CreateDirectory(filePath);
        }

        // No separator is inserted, so filePath must end with one, e.g. "data/" + "a.json" gives
        // data/a.json.
        if (false == IsExist(filePath + fileName))
        {
            //写入文件
            FileStream files = File.Create(filePath + fileName);
            files.Write(by, 0, by.Length);
            files.Close();
        }
        else
        {
            FileStream File = new FileStream(filePath + fileName, FileMode.Truncate, FileAccess.Write, FileShare.Write);
            File.Write(by, 0, by.Length);
            File.Close();
        }
    }

    //文件是否存在   
    public static bool IsExist(string fileName)
    {
        // A null name counts as missing, so ReadFile logs it and returns null.
        if (fileName == null)
            return false;

        return File.Exists(fileName);
    }
}
