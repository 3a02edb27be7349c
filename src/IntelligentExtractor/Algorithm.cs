/*
 * Selects between two text-extraction approaches by their main feature.
 */
namespace Tellaria.IntelligentExtractor
{
    public enum Algorithm
    {
        Contrast,//以正文与标签的对比度特征为主的提取算法
        LineBlock//以行块分布函数为主的提取算法


    }
}
