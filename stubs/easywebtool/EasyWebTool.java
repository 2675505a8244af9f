// Stand-in for the EasyWebTool client that the server hands out: prints the jnlp.* system
// properties and the arguments it was started with, then ends.
public class EasyWebTool
{
    public static void main(String[] args)
    {
        System.getProperties().stringPropertyNames().stream()
            .filter(name -> name.startsWith("jnlp."))
            .sorted()
            .forEach(name -> System.out.println(name + "=" + System.getProperty(name)));
        for (String arg : args)
        {
            System.out.println("argument=" + arg);
        }
    }
}
